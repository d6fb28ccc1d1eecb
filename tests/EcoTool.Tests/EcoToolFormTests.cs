/*
 * Drives the main window the way a user would, through its controls and handlers, and checks
 * labels, saved user settings and the files the local server stores. The one-time setup registers
 * a waiting patch file only while the form is built and shown, so the window opens with an upgrade
 * offer. Every test then shares that one form and the EcoTool instance. Because tests change the
 * slider level, costs, hours, PC count and registration, several of them restore state in finally
 * blocks. The second fixture runs the patch helper executable against a temporary folder, using a
 * shell script as the product and a short sleep process as the running instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool.Tests
{
    /// <summary>
    /// The main window's jobs, driven as a user drives them.
    /// </summary>
    [TestFixture, Order(4)]
    public class EcoToolFormTests
    {
        /// <summary>
        /// One window shared by every test in the fixture, so each test sees the slider level and
        /// fields the earlier tests left behind.
        /// </summary>
        private EcoToolForm form;
        /// <summary>
        /// The model returned by Surveyor.ConnectEcoTool, whose StarGate configuration points at
        /// the local server.
        /// </summary>
        private EcoTool ecoTool;

        [OneTimeSetUp]
        public void OpenWindow()
        {
            string waitingPatch = Path.Combine(Path.GetTempPath(), "waiting.msi");
            File.WriteAllText(waitingPatch, "patch");
            // Registered before the form is constructed so the window finds the patch and shows
            // its upgrade offer. It is unregistered right after Show, which lets later tests
            // expect no patch.
            PatchChecking.Register(waitingPatch);
            ecoTool = Surveyor.ConnectEcoTool();
            form = new EcoToolForm();
            form.Show();
            PatchChecking.Unregister();
        }

        [OneTimeTearDown]
        public void CloseWindow()
        {
            form.Close();
        }

        /// <summary>
        /// Reads the current Windows power settings and returns only the first ref value, the AC
        /// idle timeout, discarding the other seven. The value is in seconds: level 9 previews as 4
        /// minutes and reads back as 240.
        /// </summary>
        private static uint ActiveIdleTimeout()
        {
            uint idle = 0, video = 0, disk = 0, hibernate = 0, idleDc = 0, videoDc = 0, diskDc = 0, hibernateDc = 0;
            PowerSettingsManager.OSPowerUtilsVista.GetCurrentWindowsSettings(new StringBuilder(128), new StringBuilder(128), false, new StringBuilder(128),
                ref idle, ref video, ref disk, ref hibernate, ref idleDc, ref videoDc, ref diskDc, ref hibernateDc);
            return idle;
        }

        /// <summary>
        /// Setting Value from code does not raise Scroll, so the scroll handler is called by hand.
        /// This only previews a level; trackBar_MouseUp is what applies it.
        /// </summary>
        private void MoveSlider(int level)
        {
            form.trackBar.Value = level;
            form.trackBar_Scroll(form.trackBar, EventArgs.Empty);
        }

        [Test]
        public void AWaitingPatchIsOfferedAndLaterHidesTheOffer()
        {
            SimplePopup offer = null;
            // Picks the popup whose first child shows the upgrade text. If none is found, offer
            // stays null and the next assertion throws.
            foreach (Control control in form.Controls)
                if (control is SimplePopup && control.Controls[0].Text == MainResources.DownloadPopupUpgradeAvailable)
                    offer = (SimplePopup)control;
            Assert.IsTrue(offer.Visible);
            // The fourth child is the button the next assertion identifies as Later; clicking it
            // must hide the offer.
            Surveyor.Click(offer.Controls[3]);
            Assert.AreEqual(MainResources.DownloadPopupLaterButton, offer.Controls[3].Text);
            Assert.IsFalse(offer.Visible);
        }

        [Test]
        public void TheSliderPreviewsALevelAndAppliesItWhenLetGo()
        {
            // Level 0 means the CPU never sleeps and there is nothing to save, so savings read
            // $0.00.
            MoveSlider(0);
            Assert.AreEqual(MainResources.CPUSleepsAfter + " Never", form.cpuLabel.Text);
            Assert.AreEqual("$0.00", form.estimatedUsageButton.SavingsText);

            // Level 9 previews a 4-minute CPU and 2-minute display timeout. The savings labels are
            // the model's values formatted as N2 dollars and N0 kWh.
            MoveSlider(9);
            Assert.AreEqual(MainResources.CPUSleepsAfter + " 4 " + MainResources.CPUSleepsMinutesText, form.cpuLabel.Text);
            Assert.AreEqual(MainResources.DisplaysSleepAfter + " 2 " + MainResources.DisplaySleepsMinutesText, form.displayLabel.Text);
            Assert.AreEqual("$" + ecoTool.DollarSavings.ToString("N2"), form.estimatedUsageButton.SavingsText);
            Assert.AreEqual(ecoTool.KWhSavings.ToString("N0") + " " + MainResources.MetrickWhPostfix, form.kwhLabel.Text);
            // While the slider is only being moved, the active scheme must not yet have the
            // 240-second idle timeout.
            Assert.AreNotEqual(240, ActiveIdleTimeout(), "not applied while moving");

            // Releasing the mouse applies the level: 4 minutes becomes 240 seconds, and a fresh
            // user object reads level 9 back from storage.
            form.trackBar_MouseUp(form.trackBar, null);
            Assert.AreEqual(240, ActiveIdleTimeout());
            Assert.AreEqual(9, new user().SavingSetting);
        }

        [Test]
        public void AdvancedSettingsRecomputeTheSavingsAndKeepTheOldCostForText()
        {
            // Applies level 5 first so there is a non-zero saving to compare, then records the
            // model's cost, hours and savings.
            MoveSlider(5);
            form.trackBar_MouseUp(form.trackBar, null);
            double cost = ecoTool.PowerCost, hours = ecoTool.HoursUse, savings = ecoTool.DollarSavings;
            Surveyor.Click(form.customizeButton);
            Assert.IsTrue(form.overlayWindow.Visible);
            Assert.AreEqual(cost.ToString(), form.overlayWindow.editboxEnergyCost.Text);
            try
            {
                // Doubling the energy cost must double the savings to within 1e-9, so savings are
                // proportional to cost.
                form.overlayWindow.editboxEnergyCost.Text = (cost * 2).ToString();
                Surveyor.Click(form.overlayWindow.okButton);
                Assert.IsFalse(form.overlayWindow.Visible);
                Assert.AreEqual(savings * 2, ecoTool.DollarSavings, 1e-9);
                Assert.AreEqual("$" + ecoTool.DollarSavings.ToString("N2"), form.estimatedUsageButton.SavingsText);
                Assert.AreEqual(cost * 2, new user().PowerCost, "saved");

                Surveyor.Click(form.customizeButton);
                // An unparsable cost leaves the saved cost at its doubled value, while the hours
                // entered in the same submit are still saved. Four more hours of use leave less to
                // save.
                form.overlayWindow.editboxEnergyCost.Text = "abc";
                form.overlayWindow.editboxHoursPerDay.Text = (hours + 4).ToString();
                Surveyor.Click(form.overlayWindow.okButton);
                Assert.AreEqual(cost * 2, new user().PowerCost);
                Assert.AreEqual(hours + 4, new user().Hours);
                Assert.Less(ecoTool.DollarSavings, savings * 2, "longer hours leave less to save");
            }
            finally
            {
                // Puts the original cost and hours back and saves them, so later fixtures see
                // unchanged settings.
                ecoTool.PowerCost = cost;
                ecoTool.HoursUse = hours;
                ecoTool.SaveSettings();
            }
        }

        [Test]
        public void TheEnterpriseTabMultipliesByTheNumberOfPCs()
        {
            // The Leave handler reads the count. Both company labels multiply the per-PC figure by
            // 10, and the count is saved.
            form.numberPCsBox.Text = "10";
            form.numberPCsBox_Leave(form.numberPCsBox, EventArgs.Empty);
            Assert.AreEqual(MainResources.CalculateYourCompanysPotentialSavings + " $" + (ecoTool.DollarSavings * 10).ToString("N2"), form.companySavingsLabel.Text);
            Assert.AreEqual(MainResources.CalculateYoursCompanysCarbonEmmisions + " " + (ecoTool.Co2Savings * 10).ToString("N0") + " " + MainResources.MetricCO2Postfix, form.companyCarbonLabel.Text);
            Assert.AreEqual(10, new user().NumberPCs);
        }

        [Test]
        public void InfoAndAboutPopupsOpenAndClose()
        {
            // The first "?" control on the savings page opens the money info popup.
            foreach (Control control in form.savingsPage.Controls)
                if (control.Text == "?")
                {
                    Surveyor.Click(control);
                    break;
                }
            Assert.IsTrue(form.infoPopup.Visible);
            Assert.AreEqual(MainResources.InfoMoneyInfoTitle, form.infoPopup.TitleText);
            Surveyor.Click(form.infoPopup.closeButton);
            Assert.IsFalse(form.infoPopup.Visible);

            Surveyor.Click(form.aboutButton);
            Assert.IsTrue(form.aboutBox.Visible);
            Assert.AreEqual(MainResources.AboutInfoText + " " + PatchChecking.CurrentVersion(), form.aboutBox.InfoText);
            Surveyor.Click(form.aboutBox.closeButton);
            Assert.IsFalse(form.aboutBox.Visible);
        }

        /// <summary>
        /// Fills every field on each call, so no value carries over from an earlier attempt.
        /// Community is always "eco". Returns whatever message the click left.
        /// </summary>
        private string Register(string userName, string password, string confirmation)
        {
            form.userNameBox.Text = userName;
            form.passwordBox.Text = password;
            form.confirmPasswordBox.Text = confirmation;
            form.communityBox.Text = "eco";
            Surveyor.Click(form.registerButton);
            return form.registrationMessage.Text;
        }

        [Test]
        public void RegistrationChecksTheFormThenRegistersWithTheServer()
        {
            // Activate opens the registration popup, and its Register button reveals the
            // registration panel.
            Surveyor.Click(form.activateButton);
            Surveyor.Click(form.registrationPopup.btnRegister);
            Assert.IsTrue(form.registrationPanel.Visible);

            // These five attempts fail form checks in this order: missing password, missing
            // confirmation, mismatch, a 3-letter user name, then a 5-letter password.
            Assert.AreEqual(MainResources.RegistrationFillinUserandPassword, Register("alice", "", ""));
            Assert.AreEqual(MainResources.RegistrationPleaseConfirmPassword, Register("alice", "secret12", ""));
            Assert.AreEqual(MainResources.RegistrationConfirmationPasswordMismatch, Register("alice", "secret12", "secret13"));
            Assert.AreEqual("Username must be at least 4 characters.", Register("bob", "secret12", "secret12"));
            Assert.AreEqual("Password must be at least 6 characters.", Register("alice", "short", "short"));
            // None of the failed attempts reached the server, so neither name appears in its user
            // file.
            StringAssert.DoesNotContain("alice", Surveyor.Stored("users.txt"));
            StringAssert.DoesNotContain("bob", Surveyor.Stored("users.txt"));

            // A valid form registers with the server, closes the popup and shows "name
            // (community)".
            Assert.AreEqual("Success", Register("alice", "secret12", "secret12"));
            StringAssert.Contains("alice\t", Surveyor.Stored("users.txt"));
            Assert.IsFalse(form.registrationPopup.Visible);
            Assert.AreEqual("alice (eco)", form.accountLabel.Text);

            // The same name with a different password is refused by the server, and the window
            // shows the error level's name.
            Surveyor.Click(form.activateButton);
            Assert.AreEqual("ServiceException", Register("alice", "another1", "another1"));
            Surveyor.Click(form.registrationPopup.btnCancel);
            Assert.IsFalse(form.registrationPopup.Visible);
        }

        [Test]
        public void EachUploadPeriodReportsAndRefusesAnUnsignedPatch()
        {
            // Login must succeed for the period handler to upload.
            Assert.IsTrue(ecoTool.LoginStargate());
            MoveSlider(3);
            form.trackBar_MouseUp(form.trackBar, null);
            // Applies level 3 and records a monitor-off event, so the upload carries a policy
            // choice and a power state.
            ecoTool.ProcessMonitorOff();

            // Calling the timer handler directly runs one upload period. The outbox must hold the
            // monitor inventory, OS info, slider choice and monitor-off state.
            form.uploadTimer_PeriodEnded(null, EventArgs.Empty);
            string outbox = Surveyor.Stored("outbox-<guid>.txt");
            StringAssert.Contains("DeviceInventory\t<payload deviceClass=\"Monitor\"", outbox);
            StringAssert.Contains("ApplicationInfo\t<payload name=\"OperatingSystem\" version=\"" + Environment.OSVersion, outbox);
            StringAssert.Contains("PolicyChoice\t<payload policyName=\"slider\" policyValue=\"3\"", outbox);
            StringAssert.Contains("PowerState\t<payload stateName=\"MonitorOff\"", outbox);
            Assert.IsTrue(ecoTool.StargateEnabled);

            // With a newer patch on the server, the next period downloads it, refuses it and turns
            // StarGate off, and no patch is left registered.
            string patch = Surveyor.AddPatch("SeltenixPowerManager-9.0.0.0.msi");
            try
            {
                form.uploadTimer_PeriodEnded(null, EventArgs.Empty);
                Assert.IsFalse(ecoTool.StargateEnabled, "the download is refused");
                Assert.IsFalse(PatchChecking.HasPatch());
            }
            finally
            {
                // Removes the server's copy and the downloaded copy in the temp folder, then turns
                // StarGate back on for later tests.
                File.Delete(patch);
                File.Delete(Path.Combine(Path.GetTempPath(), "SeltenixPowerManager-9.0.0.0.msi"));
                ecoTool.StargateEnabled = true;
            }
        }
    }

    /// <summary>
    /// Seltenix.StarGate.PatchHelper.exe as Network.RunPatch starts it.
    /// </summary>
    [TestFixture, Order(5)]
    public class PatchHelperTests
    {
        [Test]
        public void ItWaitsForTheProductInstallsThePatchAndRestartsTheProduct()
        {
            // A fresh folder holds a dummy patch and an executable script that touches "<its
            // path>.restarted" when run, which shows the product was started again.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string patch = Path.Combine(folder, "SeltenixPowerManager-9.0.0.0.msi");
            File.WriteAllText(patch, "patch");
            string product = Path.Combine(folder, "product");
            File.WriteAllText(product, "#!/bin/sh\ntouch \"$0.restarted\"\n");
            Process.Start("chmod", "+x \"" + product + "\"").WaitForExit();

            // A three-second sleep stands for the running product. The helper gets the patch path,
            // that process id and the product path.
            Process running = Process.Start("sleep", "3");
            Process helper = Surveyor.Start("Seltenix.StarGate.PatchHelper.exe", "\"" + patch + "\" " + running.Id + " \"" + product + "\"");
            Assert.IsTrue(helper.WaitForExit(30000));
            Assert.IsTrue(running.HasExited, "it waited for the product to end");
            Assert.AreEqual(0, helper.ExitCode);
            // The file named by MSIEXEC_LOG must record a quiet install of the patch.
            StringAssert.Contains("msiexec \"/i\" \"" + patch + "\" \"/quiet\"", File.ReadAllText(Environment.GetEnvironmentVariable("MSIEXEC_LOG")));
            // The restart may land after the helper exits, so this polls up to 100 times at 100
            // ms, about 10 seconds.
            for (int i = 0; i < 100 && !File.Exists(product + ".restarted"); i++)
                Thread.Sleep(100);
            Assert.IsTrue(File.Exists(product + ".restarted"), "the product was started again");
        }
    }
}
