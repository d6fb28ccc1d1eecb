/*
 * Stores the start-with-Windows choice as an opt-out value under the current user's registry hive.
 * Auto start counts as enabled whenever the value, or its whole key, is absent, and disabling
 * writes the value.
 */
using Microsoft.Win32;

namespace Seltenix.EcoTool {

    class AutoStart {

        private const string LOCATION = @"Software\Seltenix\PowerManager\";
        private const string NAME = @"DisableAutoStartup";

        private static void EnableAutoStart() {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(LOCATION);
            // Passing false keeps DeleteValue from throwing when the value is already gone.
            key.DeleteValue(NAME, false);
            key.Close();
        }

        private static void DisableAutoStart() {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(LOCATION);
            key.SetValue(NAME, "TRUE");
            key.Close();
        }

        public static bool AutoStartEnabled {
            get {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(LOCATION);
                if (key == null)
                    return true;
                object valueObject = key.GetValue(NAME);
                key.Close();
                // Only presence is checked, so any stored value, not just the string written
                // above, means disabled.
                return (valueObject == null);
            }
            set {
                if (value)
                    EnableAutoStart();
                else
                    DisableAutoStart();
            }
        }

    }

}
