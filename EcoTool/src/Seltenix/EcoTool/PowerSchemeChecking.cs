using System;
using System.Management;
using Microsoft.Win32;
using System.Security.Principal;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool
{
    class PowerSchemeChecking
    {
        const string LOCATION = @"Software\Seltenix\PowerManager\";
        const string NAME = "AgreedToSchemeCreate";

        /// <summary>
        /// True when the active scheme is the one saved in user settings; an id of "0" falls back
        /// to matching by name. Any exception gives false.
        /// </summary>
        public static bool AgreedToScheme
        {
            get
            {
                try
                {
                    user settings = new user();
                    bool retVal = false;
                    string activeSchemeId = PowerSettingsManager.GetActiveSchemeID();

                    if (activeSchemeId != "0")
                    {
                        retVal = (activeSchemeId == settings.Powersettings_ApplyPowerScheme_GUID);
                    }
                    else
                    {
                        retVal = (PowerSettingsManager.GetActiveSchemeName() == "IXVEVO Power Manager");
                    }
                    return retVal;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        const string PWRSCHME = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\PowerCfg";

        public static bool HasRegistryPermission()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Administrators skip the write probe.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return true;
            }

            // Permission is proven by actually writing: a value and a subkey are created and
            // removed again under the power configuration key.
            bool retVal = true;
            // The try three set method is the fastest if we are not running as an admin.

            // Try to set a RegValue 
            // this will throw a error if we don not have the proper permissions
            try
            {
                // Only security and access-denied errors mean no permission; any other exception
                // propagates to the caller.
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(PWRSCHME, true);
                if (regKey == null)
                    return false;   // no power configuration key to write to
                regKey.SetValue("test", "test");
                regKey.DeleteValue("test");
                regKey.CreateSubKey("test");
                regKey.DeleteSubKey("test");
                regKey.Close();
            }
            catch (System.Security.SecurityException)
            {
                //Attempt failed
                retVal = false;
            }
            catch (System.UnauthorizedAccessException)
            {
                //Attempt failed
                retVal = false;
            }
            catch (Exception)
            {
                // rethow the error if it wasn't related to permissions.                
                throw;
            }

            return retVal;
        }
    }
}
