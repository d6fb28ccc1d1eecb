/*
 * Detects, runs and clears a pending update package whose file path is recorded as a value under a
 * per-user registry key. Register writes that path and IsRegistered reads it back. HasPatch also
 * requires the file to exist. InstallPatch runs the package through Network.RunPatch and deletes
 * the registry value whether or not the run succeeded; it then either shows and rethrows the error
 * or asks the main form to shut down. The registry value is the only state these methods share.
 */
using System;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool
{
    class PatchChecking
    {
        /// <summary>
        /// Reads the version stamped on the assembly currently running this code, which is the one
        /// that contains this class.
        /// </summary>
        public static System.Version CurrentVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        }

        public static bool HasPatch()
        {
            string pkgPath;

            // Both conditions are needed: a recorded path whose file has since been deleted
            // reports no patch.
            if (IsRegistered(out pkgPath) == true && System.IO.File.Exists(pkgPath) == true)
                return true;

            return false;
        }

        public static bool HasInstallingPermission()
        {
            // Check the current user information
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = 
                new System.Security.Principal.WindowsPrincipal(identity);

            // True only when the current Windows token is in the built-in Administrators role; a
            // non-elevated token of an admin account under UAC is normally not in that role.
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        public static void InstallPatch()
        {
            string pkgPath;
            // Unlike HasPatch, this checks only the registry value and not whether the file
            // exists.
            if (IsRegistered(out pkgPath) == true)
            {
                bool hasException = false;
                string exceptionMsg = String.Empty;

                // run patch
                try
                {
                    Network.RunPatch(pkgPath);
                }
                catch (Exception e)
                {
                    hasException = true;
                    exceptionMsg = e.Message;
                }
                
                // remove registry
                Unregister();

                // The value was already removed above, so a failed package is not offered again on
                // the next check. The message box blocks until it is dismissed, and then the
                // caller gets a new Exception that carries only the message text.
                if (hasException == true)
                {
                    System.Windows.Forms.MessageBox.Show(exceptionMsg);
                    throw new Exception(exceptionMsg);
                }

                //  close self
                EcoToolForm.SignalShutdown();
            }
        }

        /// <summary>
        /// Any failure to create or write the key is swallowed, so the caller gets no sign that the
        /// path was not stored.
        /// </summary>
        public static void Register(string patchPath)
        {
            // PatchInitiator is registered under CurrentUser to avoid permission issue on accessing HKLM when PowerMgr is running as user.

            try
            {
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Seltenix\PowerManager");

                // Overwrites any earlier path, so only the most recent registration is kept.
                regKey.SetValue("Wait for Patch", patchPath);
                regKey.Close();
            }
            catch (Exception)
            {
            }
        }

        public static void Unregister()
        {
            string patchPath;

            if (IsRegistered(out patchPath) == true)
            {
                // Opened writable; IsRegistered has just confirmed that the key and the value
                // exist.
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Seltenix\PowerManager", true);

                regKey.DeleteValue("Wait for Patch");
                regKey.Close();
            }
        }

        // Registry case is handled in this method.
        // Params:
        //      patchPath:  path of the patch file
        // Return value:
        //      true if 'Wait for Patch' is registered, false if not
        private static bool IsRegistered(out string patchPath)
        {
            // Set first, so every false return leaves the out value empty.
            patchPath = String.Empty;

            try
            {
                // Opened read-only. When the key is absent, OpenSubKey returns null and the next
                // line throws NullReferenceException, which the handler below turns into not
                // registered.
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Seltenix\PowerManager", false);

                string[] values = regKey.GetValueNames();
                // Scans the value names so that a missing value can be told apart from a present
                // one; the match is an exact, case-sensitive string comparison.
                foreach (string valueName in values)
                {
                    if (valueName == "Wait for Patch")
                    {
                        // The cast expects a string value; a value of another registry type throws
                        // InvalidCastException, which the general handler turns into false.
                        patchPath = (string)regKey.GetValue(valueName);
                        regKey.Close();
                        return true;
                    }
                }
                regKey.Close();
            }

            catch (NullReferenceException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
    }
}
