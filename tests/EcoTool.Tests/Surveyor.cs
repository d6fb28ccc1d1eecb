using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using NUnit.Framework;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool.Tests
{
    /// <summary>
    /// Starts the Surveyor stand-in (stubs/SurveyorServer) for the whole run, at the ServerURL of App.config,
    /// and holds what the tests share.
    /// </summary>
    [SetUpFixture]
    public class Surveyor
    {
        /// <summary>
        /// Must match the port passed at 189 and the ServerURL in App.config.
        /// </summary>
        public const string Url = "http://127.0.0.1:18081";
        public static readonly string OutFolder = Path.GetDirectoryName(typeof(Surveyor).Assembly.Location);
        public static string DataFolder;
        private static Process server;

        [OneTimeSetUp]
        public void StartServer()
        {
            // A fresh folder each run, so Stored sees only this run's data.
            DataFolder = Path.Combine(Path.GetTempPath(), "surveyor-" + Guid.NewGuid());
            server = Start("SurveyorServer.exe", "18081 \"" + DataFolder + "\"");
            // The server creates the folder when it starts. Waits up to 100 × 100 ms for it, then
            // 500 ms more. A server that never starts is not reported here.
            for (int i = 0; i < 100 && !Directory.Exists(DataFolder); i++)
                Thread.Sleep(100);
            Thread.Sleep(500);
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            // The data folder stays on disk.
            server.Kill();
        }

        /// <summary>
        /// The EcoTool model, its StarGate calls pointed at the stand-in (Mono reads no settings file
        /// for a test assembly, so ServerURL keeps the product's default).
        /// </summary>
        public static EcoTool ConnectEcoTool()
        {
            EcoTool ecoTool = EcoTool.Instance;
            string url;
            float bufferSize;
            PatchInfo version;
            // Only the URL changes; buffer size and version keep their current values.
            Network.GetConfiguration(out url, out bufferSize, out version);
            Network.SetConfiguration(Url, bufferSize, version);
            return ecoTool;
        }

        /// <summary>
        /// Starts a program from out/ under Mono.
        /// </summary>
        public static Process Start(string program, string arguments)
        {
            // The program path is quoted so spaces work. The caller quotes arguments itself.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(OutFolder, program) + "\" " + arguments);
            info.UseShellExecute = false;
            info.WorkingDirectory = OutFolder;
            return Process.Start(info);
        }

        /// <summary>
        /// Runs EcoTool.exe with the arguments and waits for it to end.
        /// </summary>
        public static void RunEcoTool(string arguments)
        {
            Process process = Start("EcoTool.exe", arguments);
            // On timeout the process is left running.
            Assert.IsTrue(process.WaitForExit(60000), "EcoTool.exe " + arguments + " did not end");
        }

        /// <summary>
        /// What the server stored for this client.
        /// </summary>
        public static string Stored(string file)
        {
            string path = Path.Combine(DataFolder, file.Replace("<guid>", StarGateConfiguration.ClientGuid.ToString()));
            // A missing file gives "", so the Contains assertions fail with their own message.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// Puts a patch file in the server's patches folder.
        /// </summary>
        public static string AddPatch(string fileName)
        {
            string patches = Path.Combine(DataFolder, "patches");
            Directory.CreateDirectory(patches);
            string path = Path.Combine(patches, fileName);
            // Fixed bytes, which the download test compares against the downloaded file.
            File.WriteAllBytes(path, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 1, 2, 3, 4, 5 });
            return path;
        }

        /// <summary>
        /// Clicks a control as a user does.
        /// </summary>
        public static void Click(System.Windows.Forms.Control control)
        {
            // OnClick is protected. Calling it raises Click on any Control, including those
            // without PerformClick.
            typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
