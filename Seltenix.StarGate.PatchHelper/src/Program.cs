using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Seltenix.StarGate.PatchHelper
{
    /// <summary>
    /// Started by Network.RunPatch with "patch path" pid "process path": waits for the
    /// process to end, installs the patch through Windows Installer, then starts the product again.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Exactly three arguments; any other count prints usage and returns 1.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Seltenix.StarGate.PatchHelper.exe \"patch path\" pid \"process path\"");
                return 1;
            }
            string patchPath = args[0];
            string processPath = args[2];

            // wait for the product to end
            try
            {
                // An ArgumentException means no process has that ID.
                Process product = Process.GetProcessById(int.Parse(args[1]));
                // Polls every 500 ms with no time limit.
                while (!product.HasExited)
                    Thread.Sleep(500);
            }
            catch (ArgumentException)
            {
                // it has already ended
            }

            // .msi installs, .msp patches
            string option = patchPath.EndsWith(".msp", StringComparison.OrdinalIgnoreCase) ? "/p" : "/i";
            ProcessStartInfo installer = new ProcessStartInfo("msiexec", option + " \"" + patchPath + "\" /quiet");
            installer.UseShellExecute = false;
            Process install = Process.Start(installer);
            // The install must finish before the product starts again.
            install.WaitForExit();

            // the product's process name has no extension
            Process.Start(File.Exists(processPath) ? processPath : processPath + ".exe");
            // The product is started whatever the result, and msiexec's exit code becomes the
            // helper's.
            return install.ExitCode;
        }
    }
}
