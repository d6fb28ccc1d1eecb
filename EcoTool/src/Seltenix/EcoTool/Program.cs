/*
 * Entry point for the power-manager tray application. Command-line switches for uninstall,
 * registration and registry permissions are handled first, and they end the process. Otherwise a
 * new window starts only when no instance is running. Main passes args to doSpecialParameters; if
 * any switch was handled, or handling throws, the process exits without a window. When an instance
 * is already running, its owner is compared with the current user by token SID: the same user's
 * instance is asked to show itself, and for another user a message is shown. The /silentstartup
 * switch sets a static flag that Main later reads to suppress that message.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace Seltenix.EcoTool {
	static class Program {

		const int SW_RESTORE                      = 9;
		const int SW_SHOW                         = 5;
		const int SC_CLOSE                        = 0xF060; 
		const int TOKEN_QUERY                     = 0x0008;
		/// <summary>
		/// Registry path under HKLM whose access list SetXPRegistrySecurity extends.
		/// </summary>
		const string GlobalPowerCfg               = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Controls Folder\PowerCfg";

		/// <summary>
		/// Set by the /silentstartup switch; Main reads it to stay quiet when another user's
		/// instance is already running.
		/// </summary>
		private static bool toplevel_doSilentStartup = false;

		[DllImport("user32.dll")]
		static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		static extern int SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		static extern int SetActiveWindow(IntPtr hWnd);


		[DllImport("user32.dll")]
		static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool ShowWindowAsync(IntPtr windowHandle, int cmd);

		[DllImport("Advapi32.dll", SetLastError = true)]
		static extern int OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll")]
		static extern UInt32 RegSetKeySecurity(System.Runtime.InteropServices.HandleRef hKey, UInt32 SecurityInformation, IntPtr pSecurityDescriptor);

		[STAThread]
		static void Main(string[] args) {

			try {
				// True means a maintenance switch was handled, so no UI is started.
				if (doSpecialParameters(args)) {
					Application.Exit();
					return;
				}
			} catch (Exception) {
				// Any failure while handling switches ends the process silently, without starting
				// the UI.
				try {
					Application.Exit();
				} catch (Exception) {
				}
				return;
			}

			try {
				Process surveyorBasicProcess = EcoToolForm.RunningInstance();

				if (surveyorBasicProcess == null) {
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
					Application.Run(new EcoToolForm());
				} else {
					// A process owned by another user cannot be asked to show its window, so the
					// user is told it is in use unless this was a silent startup; a same-user
					// process is signalled to bring up its UI instead of a second one starting.
					if (!IsRunningAsCurrentUser(surveyorBasicProcess) && !toplevel_doSilentStartup) {
						MessageBox.Show(MainResources.SurveyorBasicInUse, "Power Manager");
					} else if (IsRunningAsCurrentUser(surveyorBasicProcess)) {
						EcoToolForm.SignalShowUI();
					}
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Power Manager");
			}
		}



		// Performs the proper action based on special incoming parameters 
		// regarding emergency/forcible circumstances - such as during uninstallation.
		static bool doSpecialParameters(string[] args) {

			bool isPowerManagerOperation = false;

            // Every argument is checked against every switch, so several switches in one call are
            // all performed; any single match makes the method return true.
            foreach (string parameter in args) {
                if (parameter == "-d") {
                    // Command-line parameter "-d" executed at uninstall time to remove the additional power plan.
                    user user = new user();
                    try {
                        // Restore the scheme recorded before this program applied its own, or the
                        // typical power-savings scheme when "none" was stored; failures are
                        // ignored so the delete below still runs.
                        if(user.Previous_PowerScheme_GUID != "none"){
                        PowerSettingsManager.SetActivePowerScheme(user.Previous_PowerScheme_GUID);
						} else {
							PowerSettingsManager.SetActivePowerScheme(EcoToolForm.GUID_TYPICAL_POWER_SAVINGS.ToString());
						}
                    } catch (Exception) {
                    }
                    try {
                        // Remove the scheme this program applied, after the active scheme has been
                        // switched away from it.
                        PowerSettingsManager.DeleteScheme(user.Powersettings_ApplyPowerScheme_GUID);
                    } catch (Exception) {
                    }
                    isPowerManagerOperation = true;
                } 
				if (parameter == "-q") {
                    // Command-line parameter "-q" executed at forced-uninstall time if GUI is running.
					Process surveyorBasicProcess = EcoToolForm.RunningInstance();
					// Only signal when an instance is actually running; the switch counts as
					// handled either way.
					if(surveyorBasicProcess != null){
					EcoToolForm.SignalShutdown();
					} 
                    isPowerManagerOperation = true;
                } 
				if (parameter == "/silentstartup") {
					toplevel_doSilentStartup = true;
					// New Install Silent Startup
					if (AutoStart.AutoStartEnabled == false) {
						// With autostart disabled the silent startup ends here; otherwise Main
						// goes on to start or signal the UI.
						isPowerManagerOperation = true;
					}
				} 
				if (parameter == "/register") {

					// Opened writable under HKLM and created if absent; the GUID value is written
					// only when missing, so repeated /register calls keep the first GUID.
					RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Seltenix\PowerManager", RegistryKeyPermissionCheck.ReadWriteSubTree);

					if (key == null) {
						key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Seltenix\PowerManager");
					}

					if (key.GetValue("GUID") == null) {
						key.SetValue("GUID", Guid.NewGuid().ToString());
						key.Flush();
					}
					key.Close();

					isPowerManagerOperation = true;
				}

				if (parameter == "/setpermissions") {
					SetXPRegistrySecurity();
					isPowerManagerOperation = true;
				}

			}

			return isPowerManagerOperation;
		}


		/// <summary>
		/// Returns true only when the given process's token user SID equals the current user's. Any
		/// failure to open or read the token, such as access being denied for another user's
		/// process, yields false. The token handle is closed on each path after it has been opened.
		/// </summary>
		static bool IsRunningAsCurrentUser(Process surveyorBasicProcess) {
			IntPtr tokenHandle = System.IntPtr.Zero;

			try {
				int result = OpenProcessToken(surveyorBasicProcess.Handle, TOKEN_QUERY, out tokenHandle);

				if (result == 0) {
					throw new System.ApplicationException("Error");
				}


			} catch (Exception) {
				return false;
			}

			WindowsIdentity surveyorBasicIdentity = null;
			WindowsIdentity currentIdentity = null;

			try{
				surveyorBasicIdentity = new WindowsIdentity(tokenHandle);
				currentIdentity = WindowsIdentity.GetCurrent();
			
			if (currentIdentity.User == surveyorBasicIdentity.User) {
				CloseHandle(tokenHandle);
				return true;
			} else {
				CloseHandle(tokenHandle);
				return false;
			}
			}catch (Exception) {
				CloseHandle(tokenHandle);
				return false;
			} finally {
				if (surveyorBasicIdentity != null) surveyorBasicIdentity.Dispose();
				if (currentIdentity != null) currentIdentity.Dispose();
			}
		}

		/// <summary>
		/// Adds a full-control, container-inherited allow rule for the SDDL alias BU (built-in
		/// Users) to the PowerCfg key, keeping the key's existing entries; returns false on any
		/// failure.
		/// </summary>
		static bool SetXPRegistrySecurity() {
			RegistrySecurity secureKey = new RegistrySecurity();
			RegistryKey rk = null;

			try {
				SecurityIdentifier builtInAdmins = new SecurityIdentifier("BU");
				secureKey.AddAccessRule(new RegistryAccessRule(builtInAdmins,
						RegistryRights.FullControl,
						InheritanceFlags.ContainerInherit,
						PropagationFlags.None,
						AccessControlType.Allow));

			} catch (ArgumentNullException) {
				return false;
			}

			try {
				// If the key is missing, OpenSubKey returns null and the next block fails into its
				// catch, returning false.
				rk = Registry.LocalMachine.OpenSubKey(GlobalPowerCfg, true);
			} catch (Exception) {
				return false;
			}
			try {

				// add the rule to the key's own access list, keeping the entries it has
				RegistrySecurity keySecurity = rk.GetAccessControl();
				// Only the explicit rules of the temporary descriptor built above are copied onto
				// the key's own descriptor.
				foreach (RegistryAccessRule rule in secureKey.GetAccessRules(true, false, typeof(SecurityIdentifier)))
					keySecurity.AddAccessRule(rule);
				rk.SetAccessControl(keySecurity);
			} catch (Exception) {
				if (rk != null) rk.Close();
				return false;
			}
			rk.Close();

			return true;
		}
	}

}
