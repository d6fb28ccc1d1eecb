/*
 * Covers EcoTool in two ways. CommandLineTests runs EcoTool.exe as separate processes with
 * installer and user switches, then checks the registry, the active power scheme and whether the
 * process stays running. EcoToolTests calls the model in process: loading settings applies the
 * saved level as the program's own scheme, PowerSetting equality, the upload timer's period
 * events, wattage table lookups, and the persisted 80 PLUS choice. These fixtures share the
 * machine's power schemes and saved user settings with the others, which is why their Order values
 * matter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using NUnit.Framework;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool.Tests
{
    /// <summary>
    /// EcoTool.exe's command line, run as the installer and a user run it.
    /// </summary>
    [TestFixture, Order(1)]
    public class CommandLineTests
    {
        /// <summary>
        /// Reads the GUID value under the HKLM key and closes the key. Returns null when the key or
        /// the value is absent.
        /// </summary>
        private static string Machine_GUID()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Seltenix\PowerManager");
            object guid = key == null ? null : key.GetValue("GUID");
            if (key != null)
                key.Close();
            return (string)guid;
        }

        [Test]
        public void UninstallRestoresThePreviousSchemeAndDeletesItsOwn()
        {
            // Choosing preset 5 activates the program's own scheme, whose GUID the user settings
            // hold.
            PowerSettingsManager powerSettings = new PowerSettingsManager();
            powerSettings.CurrentScheme = powerSettings.PresetPowerSettings[5];
            string ownScheme = new user().Powersettings_ApplyPowerScheme_GUID;
            Assert.AreEqual(ownScheme, PowerSettingsManager.GetActiveSchemeID());

            // After the uninstall switch the typical power savings scheme is active again.
            Surveyor.RunEcoTool("-d");

            Assert.AreEqual(EcoToolForm.GUID_TYPICAL_POWER_SAVINGS.ToString(), PowerSettingsManager.GetActiveSchemeID());
            // Trying to reactivate the own scheme leaves the typical scheme active, which shows
            // the own scheme was deleted.
            PowerSettingsManager.SetActivePowerScheme(ownScheme);
            Assert.AreEqual(EcoToolForm.GUID_TYPICAL_POWER_SAVINGS.ToString(), PowerSettingsManager.GetActiveSchemeID(), "its scheme is gone");
        }

        [Test]
        public void RegisterStoresOneMachineGuid()
        {
            // Deleting the value first, with no error if it is missing, forces /register to create
            // one.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Seltenix\PowerManager");
            key.DeleteValue("GUID", false);
            key.Close();

            Surveyor.RunEcoTool("/register");
            string guid = Machine_GUID();
            Assert.AreNotEqual(Guid.Empty, new Guid(guid));
            // A second run must keep the stored GUID, not replace it.
            Surveyor.RunEcoTool("/register");
            Assert.AreEqual(guid, Machine_GUID());

            // Only needs to finish within RunEcoTool's 60-second limit.
            Surveyor.RunEcoTool("/setpermissions");
        }

        [Test]
        public void SilentStartupFollowsAutoStartAndQuitClosesTheWindow()
        {
            // With autostart off, /silentstartup must exit on its own, because RunEcoTool asserts
            // the process ends.
            AutoStart.AutoStartEnabled = false;
            Surveyor.RunEcoTool("/silentstartup");

            AutoStart.AutoStartEnabled = true;
            // With autostart on, the process must still be running after 15 seconds, and -q from a
            // second process must close it.
            Process window = Surveyor.Start("EcoTool.exe", "/silentstartup");
            try
            {
                Assert.IsFalse(window.WaitForExit(15000), "the window opens and stays");
                Surveyor.RunEcoTool("-q");
                Assert.IsTrue(window.WaitForExit(20000), "-q closes it");
            }
            finally
            {
                // Kills a window that outlived a failed assertion so it does not linger after the
                // test.
                if (!window.HasExited)
                    window.Kill();
            }
        }
    }

    /// <summary>
    /// The EcoTool model as the main window uses it.
    /// </summary>
    [TestFixture, Order(3)]
    public class EcoToolTests
    {
        [OneTimeSetUp]
        public void Connect()
        {
            Surveyor.ConnectEcoTool();
        }

        [Test]
        public void LoadSettingsAppliesTheSavedLevelAsTheProgramsScheme()
        {
            // After loading, the program's scheme is active with the saved level's AC idle, video
            // and disk timeouts. IdleMinutesAC is the idle seconds divided by 60.
            EcoTool.Instance.LoadSettings();

            user settings = new user();
            PowerSetting level = new PowerSettingsManager().PresetPowerSettings[settings.SavingSetting];
            Assert.AreEqual(settings.Powersettings_ApplyPowerScheme_GUID, PowerSettingsManager.GetActiveSchemeID());
            uint[] timeouts = new uint[8];
            PowerSettingsManager.OSPowerUtilsVista.GetCurrentWindowsSettings(new StringBuilder(128), new StringBuilder(128), false, new StringBuilder(128),
                ref timeouts[0], ref timeouts[1], ref timeouts[2], ref timeouts[3], ref timeouts[4], ref timeouts[5], ref timeouts[6], ref timeouts[7]);
            Assert.AreEqual(new[] { level.IdleTimeoutAc, level.VideoTimeoutAc, level.DiskTimeoutAc }, new[] { timeouts[0], timeouts[1], timeouts[2] });
            Assert.AreEqual(level.IdleTimeoutAc / 60, EcoTool.Instance.IdleMinutesAC);
            Assert.AreEqual(MainResources.PowerSchemeName, PowerSettingsManager.GetActiveSchemeName());

            // Setting the level while no window is subscribed must not throw.
            Assert.DoesNotThrow(() => EcoTool.Instance.SaveSetting = settings.SavingSetting, "saved while no window listens");
        }

        [Test]
        public void PowerSettingsAreEqualByNameAndTimeouts()
        {
            // == treats two unnamed settings as equal. A name alone makes Equals false through
            // both overloads, and a non-PowerSetting argument is never equal.
            Assert.IsTrue(new PowerSetting() == new PowerSetting(), "two settings without a name");
            PowerSetting named = new PowerSetting();
            named.Name = MainResources.PowerSchemeName;
            Assert.IsFalse(named.Equals(new PowerSetting()));
            Assert.IsFalse(named.Equals((object)new PowerSetting()));
            Assert.IsFalse(named.Equals(MainResources.PowerSchemeName), "not a PowerSetting");
        }

        [Test]
        public void TheUploadTimerTellsItsOwnerAtTheEndOfEachPeriod()
        {
            int ended = 0;
            // Created with a start one second in the past. The assertions expect no event by 0.6
            // s, one by 1.5 s and a second by 3.5 s, which fits a two-second period.
            UpdateTimer timer = new UpdateTimer(DateTime.Now.AddSeconds(-1), 0, 0, 0, 2);
            timer.PeriodEnded += delegate { Interlocked.Increment(ref ended); };
            Thread.Sleep(600);
            Assert.AreEqual(0, ended, "not before the first period ends");
            Thread.Sleep(900);
            Assert.AreEqual(1, ended);
            Thread.Sleep(2000);
            Assert.AreEqual(2, ended);
            // Keeps the timer reachable until the last check, so it is not collected while its
            // events are still counted.
            GC.KeepAlive(timer);
        }

        [Test]
        public void SystemWattageFollowsTheTable()
        {
            // Table lookups: the board and processor row gives 78, the 80 PLUS row 66, a
            // board-only match 72, and an unknown board falls back to 87.
            SystemWattage wattage = new SystemWattage();
            wattage.Initialize();
            DeviceInventory inventory = new DeviceInventory();
            inventory.BaseBoardID = "DG965WH";
            inventory.ProcessorName = "Intel(R) Core(TM)2 CPU 6300 @ 1.86GHz E6300";
            Assert.AreEqual(78, wattage.GetSystemWattUsage(inventory), "board and processor row");
            inventory.PSU80Plus = true;
            Assert.AreEqual(66, wattage.GetSystemWattUsage(inventory), "80 PLUS row");
            inventory.ProcessorName = "Other CPU";
            Assert.AreEqual(72, wattage.GetSystemWattUsage(inventory), "board-only row");
            inventory.BaseBoardID = "Unknown board";
            Assert.AreEqual(87, wattage.GetSystemWattUsage(inventory), "no row");

            DeviceInventory.MonitorInventory monitor = new DeviceInventory.MonitorInventory();
            monitor.MonitorName = "Dell 1907FP";
            inventory.Monitors = new MonitorsCollection();
            inventory.Monitors.Add(monitor);
            inventory.Monitors.Add(monitor);
            // The same table model twice totals 68.
            Assert.AreEqual(68, wattage.GetMonitorWattUsage(inventory), "two monitors of the table");
            string table = Path.Combine(Surveyor.OutFolder, "MonitorWattage.xml");
            // Without MonitorWattage.xml, two monitors total 66, which is 33 each. The file is
            // moved back in finally so other tests keep the table.
            File.Move(table, table + ".away");
            try
            {
                SystemWattage noTable = new SystemWattage();
                noTable.Initialize();
                Assert.AreEqual(66, noTable.GetMonitorWattUsage(inventory), "the stock wattage for each monitor");
            }
            finally
            {
                File.Move(table + ".away", table);
            }
        }

        [Test]
        public void TheSaved80PlusChoiceIsReportedAfterARestart()
        {
            EcoTool ecoTool = EcoTool.Instance;
            ecoTool.LoadSettings();
            // Saves the choice, then reloads as a restart would, and keeps the last PSU80Plus
            // payload in the buffer. Its manufacturer attribute must carry "True".
            ecoTool.PSU80Plus = true;
            ecoTool.SaveSettings();
            try
            {
                ecoTool.LoadSettings();
                ecoTool.EnqueueOSandDevices();
                string last = null;
                foreach (byte[] payload in Upload.PeekBuffer("DeviceInventory"))
                    if (Encoding.UTF8.GetString(payload).Contains("deviceClass=\"PSU80Plus\""))
                        last = Encoding.UTF8.GetString(payload);
                StringAssert.Contains("manufacturer=\"True\"", last);
            }
            finally
            {
                // Turns the choice off again and saves it, so later runs start without it.
                ecoTool.PSU80Plus = false;
                ecoTool.SaveSettings();
            }
        }
    }
}
