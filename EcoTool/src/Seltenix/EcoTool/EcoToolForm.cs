/*
 * Builds a fixed-size two-tab window over the shared EcoTool model. A 0 to 10 slider picks a
 * savings level, and every figure label is rewritten from the model whenever it reports a change.
 * Info, cost, about, registration and notice popups are child controls brought to front on demand.
 * The constructor lays out the controls, then Start loads settings and wires the model, power and
 * upload events, so handlers that touch ecoTool rely on Start having run. A per-user registry key
 * holds this process id and pending text signals, polled every half second, so a second launch can
 * make this window show itself or close.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// The main window: joins the EcoTool model, the controls, the popups and the StarGate calls.
    /// </summary>
    public class EcoToolForm : RoundedForm
    {
        #region members

        // the Windows "Typical Power Savings" (Balanced) scheme
        public static Guid GUID_TYPICAL_POWER_SAVINGS = new Guid("381b4222-f694-41f0-9685-ff5bb260df2e");

        // signals from another process (or this one) to the running window
        private const string SIGNAL_LOCATION = @"Software\Seltenix\PowerManager\Signal";
        /// <summary>
        /// Value under SIGNAL_LOCATION holding a pending SIGNAL_SHOWUI or SIGNAL_SHUTDOWN text;
        /// Signal writes it and signalTimer_Tick deletes it once read.
        /// </summary>
        private const string SIGNAL_NAME = "Signal";
        /// <summary>
        /// Value under SIGNAL_LOCATION holding the process id of the running window; written at
        /// start-up, deleted in OnFormClosed, read by RunningInstance.
        /// </summary>
        private const string INSTANCE_NAME = "ProcessId";
        private const string SIGNAL_SHOWUI = "ShowUI";
        private const string SIGNAL_SHUTDOWN = "Shutdown";

        /// <summary>
        /// WM_SYSCOMMAND carrying SC_MONITORPOWER is caught in WndProc to report display power
        /// changes to the model.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MONITORPOWER = 0xF170;

        private EcoTool ecoTool;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread and may call Show and Close
        /// directly.
        /// </summary>
        private Timer signalTimer = new Timer();
        private ToolTip toolTip = new ToolTip();

        private TabControl tabControl = new TabControl();
        internal CustomTabpage savingsPage = new CustomTabpage();
        private CustomTabpage enterprisePage = new CustomTabpage();

        // savings
        internal TrackBar trackBar = new TrackBar();
        /// <summary>
        /// The three sleep-timeout lines; RefreshFigures fills them from the model's AC minutes.
        /// </summary>
        internal TransparentLabel cpuLabel = new TransparentLabel("", 390, Color.DimGray, SeltenixFonts.Standard);
        internal TransparentLabel displayLabel = new TransparentLabel("", 390, Color.DimGray, SeltenixFonts.Standard);
        internal TransparentLabel diskLabel = new TransparentLabel("", 390, Color.DimGray, SeltenixFonts.Standard);
        internal EstimatedUsageButton estimatedUsageButton = new EstimatedUsageButton();
        /// <summary>
        /// Each is a white label on its own green strip, created by AddFigure at rows 0 to 7 below
        /// the usage button.
        /// </summary>
        internal TransparentLabel kwhLabel, systemKwhLabel, displayKwhLabel, co2Label, barrelsLabel, litersLabel, milesLabel, seedlingsLabel;
        internal InfoPopup infoPopup = new InfoPopup("", "");

        // advanced settings
        internal EcoToolButtonLarge customizeButton = new EcoToolButtonLarge(MainResources.CustomizeEnergy, 130);
        internal GrayOverlayWindow overlayWindow = new GrayOverlayWindow();

        // enterprise
        internal GrayEditBox numberPCsBox = new GrayEditBox(60);
        internal TransparentLabel companySavingsLabel = new TransparentLabel("", 390, Color.DimGray, SeltenixFonts.Standard);
        internal TransparentLabel companyCarbonLabel = new TransparentLabel("", 390, Color.DimGray, SeltenixFonts.Standard);
        private LinkLabel howCanIDoMoreLink = new LinkLabel();
        private LinkLabel enterprisePartnershipLink = new LinkLabel();

        // about
        internal EcoToolButtonLarge aboutButton = new EcoToolButtonLarge(MainResources.AboutButtonText, 80);
        internal AboutBox aboutBox = new AboutBox();

        // account
        internal EcoToolButtonLarge activateButton = new EcoToolButtonLarge(MainResources.ActivateAccount, 150);
        internal Label accountLabel = new Label();
        internal ActivateRegistrationPopup registrationPopup = new ActivateRegistrationPopup();
        internal Panel registrationPanel = new Panel();
        internal GrayEditBox userNameBox = new GrayEditBox(150);
        internal GrayEditBox passwordBox = new GrayEditBox(150);
        internal GrayEditBox confirmPasswordBox = new GrayEditBox(150);
        internal GrayEditBox communityBox = new GrayEditBox(150);
        internal GreenButton registerButton = new GreenButton(GreenButton.StripSize.Large, 70);
        internal Label registrationMessage = new Label();

        #endregion members

        #region constructors

        /// <summary>
        /// Layout must come first: Start assigns trackBar.Value and the label texts, which needs
        /// the controls to exist.
        /// </summary>
        public EcoToolForm()
        {
            InitializeComponent();
            Start();
        }

        #endregion constructors

        #region layout

        /// <summary>
        /// Besides layout, this records the process id under the signal key and starts the 500 ms
        /// signal poll. The popups go into Controls before the tab control and buttons because
        /// earlier children lie on top in the z-order, so a shown popup covers the page.
        /// estimatedUsageButton and customizeButton share one click handler. The link handlers read
        /// ecoTool, which is assigned only later, in Start.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = MainResources.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.ClientSize = new Size(440, 480);
            this.BackColor = Color.FromArgb(226, 229, 222);

            tabControl.Location = new Point(10, 10);
            tabControl.Size = new Size(420, 420);
            savingsPage.Text = MainResources.HeaderTextSavings;
            enterprisePage.Text = MainResources.WhatIfMyWhole;
            tabControl.TabPages.AddRange(new TabPage[] { savingsPage, enterprisePage });

            // savings
            trackBar.Location = new Point(10, 10);
            trackBar.Size = new Size(390, 45);
            trackBar.Minimum = 0;
            trackBar.Maximum = 10;
            trackBar.TickFrequency = 1;
            trackBar.Scroll += new EventHandler(trackBar_Scroll);
            trackBar.MouseUp += new MouseEventHandler(trackBar_MouseUp);
            trackBar.KeyUp += new KeyEventHandler(trackBar_KeyUp);

            cpuLabel.Location = new Point(10, 60);
            displayLabel.Location = new Point(10, 80);
            diskLabel.Location = new Point(10, 100);
            cpuLabel.Size = displayLabel.Size = diskLabel.Size = new Size(390, 20);
            cpuLabel.Paint += new PaintEventHandler(label_Paint);
            displayLabel.Paint += new PaintEventHandler(label_Paint);
            diskLabel.Paint += new PaintEventHandler(label_Paint);

            estimatedUsageButton.Location = new Point(10, 130);
            estimatedUsageButton.Size = new Size(340, 17);
            estimatedUsageButton.Click += new EventHandler(customizeButton_Click);

            savingsPage.Controls.AddRange(new Control[] { trackBar, cpuLabel, displayLabel, diskLabel, estimatedUsageButton });
            AddInfoButton(130, MainResources.InfoMoneyInfoTitle, MainResources.InfoMoneyInfoText);

            kwhLabel = AddFigure(0, MainResources.InfoEnergyInfoTitle, MainResources.InfoEnergyInfoText);
            systemKwhLabel = AddFigure(1, null, null);
            displayKwhLabel = AddFigure(2, null, null);
            co2Label = AddFigure(3, MainResources.InfoCO2Title, MainResources.InfoCO2Text);
            barrelsLabel = AddFigure(4, MainResources.InfoOilTitle, MainResources.InfoOilText);
            litersLabel = AddFigure(5, null, null);
            milesLabel = AddFigure(6, MainResources.InfoCarTitle, MainResources.InfoCarText);
            seedlingsLabel = AddFigure(7, null, null);

            infoPopup.Location = new Point(30, 120);
            infoPopup.Visible = false;
            infoPopup.closeButton.Click += delegate { infoPopup.Hide(); };

            // enterprise
            TransparentLabel numberPCsLabel = new TransparentLabel("Number of PCs", 150, Color.DimGray, SeltenixFonts.Standard);
            numberPCsLabel.Location = new Point(80, 18);
            numberPCsLabel.Size = new Size(150, 20);
            numberPCsLabel.Paint += new PaintEventHandler(label_Paint);
            numberPCsBox.Location = new Point(10, 20);
            numberPCsBox.Size = new Size(60, 18);
            numberPCsBox.Font = SeltenixFonts.EditBox;
            numberPCsBox.Leave += new EventHandler(numberPCsBox_Leave);

            companySavingsLabel.Location = new Point(10, 60);
            companyCarbonLabel.Location = new Point(10, 85);
            companySavingsLabel.Size = companyCarbonLabel.Size = new Size(390, 20);
            companySavingsLabel.Paint += new PaintEventHandler(label_Paint);
            companyCarbonLabel.Paint += new PaintEventHandler(label_Paint);

            howCanIDoMoreLink.Text = MainResources.HowCanIDoMore;
            howCanIDoMoreLink.Location = new Point(10, 130);
            howCanIDoMoreLink.AutoSize = true;
            howCanIDoMoreLink.LinkClicked += delegate { OpenAddress(ecoTool.HowCanIDoMore); };
            enterprisePartnershipLink.Text = MainResources.TellYourITDepartmentAboutThisTool;
            enterprisePartnershipLink.Location = new Point(10, 155);
            enterprisePartnershipLink.AutoSize = true;
            enterprisePartnershipLink.LinkClicked += delegate { OpenAddress(ecoTool.EnterprisePartnership); };

            enterprisePage.Controls.AddRange(new Control[] { numberPCsBox, numberPCsLabel, companySavingsLabel, companyCarbonLabel, howCanIDoMoreLink, enterprisePartnershipLink });

            // buttons under the tabs
            customizeButton.Location = new Point(10, 445);
            customizeButton.Size = new Size(130, 17);
            customizeButton.Click += new EventHandler(customizeButton_Click);
            aboutButton.Location = new Point(150, 445);
            aboutButton.Size = new Size(80, 17);
            aboutButton.Click += new EventHandler(aboutButton_Click);
            activateButton.Location = new Point(240, 445);
            activateButton.Size = new Size(150, 17);
            activateButton.Click += delegate { ShowPopup(registrationPopup); };
            accountLabel.Location = new Point(240, 445);
            accountLabel.Size = new Size(190, 20);
            accountLabel.Font = SeltenixFonts.Standard;
            accountLabel.ForeColor = Color.DimGray;

            // advanced settings
            overlayWindow.Location = new Point(70, 90);
            overlayWindow.Size = new Size(300, 290);
            overlayWindow.Visible = false;
            overlayWindow.okButton.Click += new EventHandler(overlayOkButton_Click);
            overlayWindow.cancelButton.Click += delegate { overlayWindow.Hide(); };

            // about
            aboutBox.Location = new Point(32, 150);
            aboutBox.Visible = false;

            // account
            InitializeRegistration();

            this.Controls.AddRange(new Control[] { overlayWindow, aboutBox, registrationPopup, infoPopup, tabControl, customizeButton, aboutButton, activateButton, accountLabel });

            // the process names of Mono's processes do not tell programs apart: record this one's id
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SIGNAL_LOCATION);
            key.SetValue(INSTANCE_NAME, Process.GetCurrentProcess().Id);
            key.Flush();
            key.Close();
            signalTimer.Interval = 500;
            signalTimer.Tick += new EventHandler(signalTimer_Tick);
            signalTimer.Start();
        }

        /// <summary>
        /// The popup first shows only its buttons and message. Its register button reveals
        /// registrationPanel with the four fields. Cancel hides the whole popup without clearing
        /// them.
        /// </summary>
        private void InitializeRegistration()
        {
            registrationPopup.Location = new Point(70, 120);
            registrationPopup.Size = new Size(300, 230);
            registrationPopup.Visible = false;
            registrationPopup.btnRegister.Click += delegate { registrationPanel.Show(); };
            registrationPopup.btnCancel.Click += delegate { registrationPopup.Hide(); };

            registrationPanel.Location = new Point(10, 5);
            registrationPanel.Size = new Size(280, 130);
            registrationPanel.BackColor = Color.Transparent;
            registrationPanel.Visible = false;
            string[] captions = new string[] { "User name", "Password", "Password again", "Community" };
            GrayEditBox[] boxes = new GrayEditBox[] { userNameBox, passwordBox, confirmPasswordBox, communityBox };
            // Captions and boxes pair by index, one row every 25 pixels (y = 0, 25, 50, 75),
            // leaving the register button at y = 102 under the last row.
            for (int i = 0; i < boxes.Length; i++)
            {
                Label caption = new Label();
                caption.Text = captions[i];
                caption.Location = new Point(0, i * 25);
                caption.Size = new Size(110, 18);
                caption.Font = SeltenixFonts.Standard;
                caption.ForeColor = Color.DimGray;
                caption.BackColor = Color.Transparent;
                boxes[i].Location = new Point(115, i * 25);
                boxes[i].Size = new Size(150, 18);
                boxes[i].Font = SeltenixFonts.EditBox;
                registrationPanel.Controls.AddRange(new Control[] { caption, boxes[i] });
            }
            passwordBox.PasswordChar = '*';
            confirmPasswordBox.PasswordChar = '*';
            registerButton.Text = MainResources.ActivateRegistrationRegister;
            registerButton.Location = new Point(115, 102);
            registerButton.Size = new Size(70, 17);
            registerButton.Click += new EventHandler(registerButton_Click);
            registrationPanel.Controls.Add(registerButton);

            registrationMessage.Location = new Point(10, 165);
            registrationMessage.Size = new Size(280, 55);
            registrationMessage.Font = SeltenixFonts.Small;
            registrationMessage.BackColor = Color.Transparent;

            registrationPopup.Controls.AddRange(new Control[] { registrationPanel, registrationMessage });
        }

        // a figure on a green strip, with a "?" button when it has info texts
        private TransparentLabel AddFigure(int row, string infoTitle, string infoText)
        {
            // Rows are 22 pixels apart starting at y = 155, just below the usage button at 130;
            // row 3 (CO2) lands at 155 + 66 = 221 and row 7 at 309.
            int y = 155 + row * 22;
            GreenBackingStrip strip = new GreenBackingStrip(GreenBackingStrip.StripSize.Large, 340);
            strip.Location = new Point(10, y);
            strip.Size = new Size(340, 17);
            TransparentLabel label = new TransparentLabel("", 330, Color.White, SeltenixFonts.Standard);
            label.Location = new Point(5, -2);
            label.Size = new Size(330, 20);
            label.BackColor = Color.FromArgb(60, 140, 70);
            label.Paint += new PaintEventHandler(label_Paint);
            strip.Controls.Add(label);
            savingsPage.Controls.Add(strip);
            // Rows given a null title get no "?" button of their own.
            if (infoTitle != null)
                AddInfoButton(y, infoTitle, infoText);
            return label;
        }

        /// <summary>
        /// y is the row's top, so the button lines up with its strip at x = 360, right of the
        /// 340-wide strips. The handler captures this row's title and text, and every button reuses
        /// the single infoPopup, so opening another replaces its contents.
        /// </summary>
        private void AddInfoButton(int y, string infoTitle, string infoText)
        {
            GreenButton infoButton = new GreenButton(GreenButton.StripSize.Large, 17);
            infoButton.Text = "?";
            infoButton.Location = new Point(360, y);
            infoButton.Size = new Size(17, 17);
            infoButton.Click += delegate
            {
                infoPopup.TitleText = infoTitle;
                infoPopup.InfoText = infoText;
                ShowPopup(infoPopup);
            };
            savingsPage.Controls.Add(infoButton);
        }

        // Mono ignores WS_EX_TRANSPARENT: clear a label to its back colour before it draws its text
        private static void label_Paint(object sender, PaintEventArgs e)
        {
            // Filling with the label's own BackColor erases the previously drawn text before the
            // new text is painted over it.
            e.Graphics.Clear(((Control)sender).BackColor);
        }

        /// <summary>
        /// BringToFront lifts the popup above siblings added later, and Invalidate repaints
        /// contents changed while it was hidden, such as new info texts.
        /// </summary>
        private void ShowPopup(Control popup)
        {
            popup.Show();
            popup.BringToFront();
            popup.Invalidate();
        }

        // a notice with an OK button that hides it
        private void ShowNotice(string text)
        {
            // Each call adds a new popup to the form; the handler captures notice, so OK hides
            // this very popup.
            SimplePopup notice = AddPopup(new SimplePopup(MainResources.ImportantInformationTitle, text, "OK"));
            notice.OnButton1Click = delegate { notice.Hide(); };
        }

        /// <summary>
        /// All SimplePopups share one position and size, so the notices and upgrade offer raised in
        /// Start stack up with the last one added in front.
        /// </summary>
        private SimplePopup AddPopup(SimplePopup popup)
        {
            popup.Location = new Point(20, 120);
            popup.Size = new Size(400, 170);
            this.Controls.Add(popup);
            popup.BringToFront();
            return popup;
        }

        #endregion layout

        #region start

        private void Start()
        {
            // Notices are shown, not waited on; start-up goes on with them on screen.
            if (!PowerSchemeChecking.HasRegistryPermission())
                ShowNotice(MainResources.SchemeRegistryNoPermission);
            if (!PowerSchemeChecking.AgreedToScheme)
                ShowNotice(MainResources.SchemeCreateWaring);

            // LoadSettings runs before SaveSetting is read into the slider and before the change
            // event is wired.
            ecoTool = EcoTool.Instance;
            ecoTool.LoadSettings();
            ecoTool.SavingsSettingEvent += new OnSavingsSetting(ecoTool_SavingsSettingEvent);

            trackBar.Value = ecoTool.SaveSetting;
            // With the enterprise tool running, the slider still shows the value but is locked,
            // and its tooltip says why.
            if (VersionValidator.IsSurveyorEnterpriseRunning())
            {
                trackBar.Enabled = false;
                toolTip.SetToolTip(trackBar, MainResources.DisabledTrackbarFromEnterprise);
            }

            // A failure while queuing OS and device data switches StarGate off for the model
            // instead of ending start-up.
            if (ecoTool.StargateEnabled)
            {
                try
                {
                    ecoTool.EnqueueOSandDevices();
                }
                catch (Exception)
                {
                    ecoTool.StargateEnabled = false;
                }
            }

            // This only offers the upgrade; installing waits for the upgrade button.
            if (PatchChecking.HasPatch())
                OfferUpgrade();

            // PeriodEnded fires on a worker thread (see uploadTimer_PeriodEnded); PowerModeChanged
            // is a static event and is removed again in OnFormClosed.
            ecoTool.uploadTimer.PeriodEnded += new EventHandler(uploadTimer_PeriodEnded);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            numberPCsBox.Text = ecoTool.NumberEnterprisePCs.ToString();
            ShowAccount();
            RefreshFigures();
        }

        private void OfferUpgrade()
        {
            SimplePopup upgradePopup = AddPopup(new SimplePopup(MainResources.DownloadPopupUpgradeAvailable,
                MainResources.DownloadPopupUpgradeNowQuestion, MainResources.DownloadPopupUpgradeButton,
                MainResources.DownloadPopupLaterButton));
            upgradePopup.OnButton1Click = delegate
            {
                upgradePopup.Hide();
                if (PatchChecking.HasInstallingPermission())
                {
                    try
                    {
                        PatchChecking.InstallPatch();
                    }
                    catch (Exception)
                    {
                        // InstallPatch has shown the reason
                    }
                }
            };
            upgradePopup.OnButton2Click = delegate { upgradePopup.Hide(); };
        }

        #endregion start

        #region savings

        /// <summary>
        /// Rebuilds every label on both tabs from the model's current values. It runs after slider
        /// moves, model events and enterprise edits. The company lines multiply per-PC figures by
        /// NumberEnterprisePCs: 12.50 dollars and 40 PCs give $500.00.
        /// </summary>
        private void RefreshFigures()
        {
            cpuLabel.Text = MainResources.CPUSleepsAfter + " " + Minutes(ecoTool.IdleMinutesAC, MainResources.CPUSleepsMinutesText);
            displayLabel.Text = MainResources.DisplaysSleepAfter + " " + Minutes(ecoTool.VideoMinutesAC, MainResources.DisplaySleepsMinutesText);
            diskLabel.Text = MainResources.HardDrives + " " + Minutes(ecoTool.DiskMinutesAC, MainResources.HardDriveSpindownMinutesText);

            estimatedUsageButton.SavingsText = Money(ecoTool.DollarSavings);
            kwhLabel.Text = ecoTool.KWhSavings.ToString("N0") + " " + MainResources.MetrickWhPostfix;
            systemKwhLabel.Text = ecoTool.SystemKWHSavings.ToString("N0") + " " + MainResources.IdleConsumptionLabel;
            displayKwhLabel.Text = ecoTool.DisplayKWHSavings.ToString("N0") + " " + MainResources.MonitorTitle;
            co2Label.Text = ecoTool.Co2Savings.ToString("N0") + " " + MainResources.MetricCO2Postfix;
            barrelsLabel.Text = ecoTool.BarrelsOilSavings.ToString("N2") + " barrels " + MainResources.MetricOfOil;
            litersLabel.Text = ecoTool.LitersOilSavings.ToString("N0") + " liters " + MainResources.MetricOfOil;
            milesLabel.Text = ecoTool.MilesDrivenSavings.ToString("N0") + " " + MainResources.MetricOfCarsDriven;
            seedlingsLabel.Text = ecoTool.SeedlingsGrownSavings.ToString("N0") + " " + MainResources.MetricOfSeedlings;

            companySavingsLabel.Text = MainResources.CalculateYourCompanysPotentialSavings + " " +
                                       Money(ecoTool.DollarSavings * ecoTool.NumberEnterprisePCs);
            companyCarbonLabel.Text = MainResources.CalculateYoursCompanysCarbonEmmisions + " " +
                                      (ecoTool.Co2Savings * ecoTool.NumberEnterprisePCs).ToString("N0") + " " + MainResources.MetricCO2Postfix;
        }

        /// <summary>
        /// 0 minutes means the timeout is off and shows as "Never"; 15 with postfix "minutes" gives
        /// "15 minutes".
        /// </summary>
        private static string Minutes(uint minutes, string postfix)
        {
            return minutes == 0 ? "Never" : minutes + " " + postfix;
        }

        /// <summary>
        /// N2 groups thousands and keeps two decimals by the current culture: 1234.5 gives
        /// "$1,234.50" under en-US.
        /// </summary>
        private static string Money(double amount)
        {
            return "$" + amount.ToString("N2");
        }

        /// <summary>
        /// The event data is not used, because every label is re-read from the model.
        /// </summary>
        private void ecoTool_SavingsSettingEvent(SavingsSettingChanged e)
        {
            RefreshFigures();
        }

        /// <summary>
        /// While dragging, each intermediate value goes to ApplySetting and the labels follow at
        /// once. The value is stored only by the MouseUp and KeyUp handlers.
        /// </summary>
        internal void trackBar_Scroll(object sender, EventArgs e)
        {
            ecoTool.ApplySetting = trackBar.Value;
            RefreshFigures();
        }

        /// <summary>
        /// Mouse and keyboard releases both store the final slider value as SaveSetting.
        /// </summary>
        internal void trackBar_MouseUp(object sender, MouseEventArgs e)
        {
            ecoTool.SaveSetting = trackBar.Value;
        }

        private void trackBar_KeyUp(object sender, KeyEventArgs e)
        {
            ecoTool.SaveSetting = trackBar.Value;
        }

        #endregion savings

        #region advanced settings

        /// <summary>
        /// The overlay is refilled from the model each time it opens, so edits abandoned with
        /// cancel are discarded.
        /// </summary>
        private void customizeButton_Click(object sender, EventArgs e)
        {
            // startPowerCost keeps the cost as it stood when the overlay opened.
            overlayWindow.startPowerCost = ecoTool.PowerCost;
            overlayWindow.editboxEnergyCost.Text = ecoTool.PowerCost.ToString();
            overlayWindow.editboxDaysPerWeek.Text = ecoTool.DaysUse.ToString();
            overlayWindow.editboxHoursPerDay.Text = ecoTool.HoursUse.ToString();
            overlayWindow.psuCheckBox.Checked = ecoTool.PSU80Plus;
            ShowPopup(overlayWindow);
        }

        /// <summary>
        /// A field that fails to parse as double keeps its previous model value; the checkbox is
        /// always applied.
        /// </summary>
        private void overlayOkButton_Click(object sender, EventArgs e)
        {
            double value;
            if (double.TryParse(overlayWindow.editboxEnergyCost.Text, out value))
                ecoTool.PowerCost = value;
            if (double.TryParse(overlayWindow.editboxDaysPerWeek.Text, out value))
                ecoTool.DaysUse = value;
            if (double.TryParse(overlayWindow.editboxHoursPerDay.Text, out value))
                ecoTool.HoursUse = value;
            ecoTool.PSU80Plus = overlayWindow.psuCheckBox.Checked;
            ecoTool.SaveSettings();
            // Reassigning SaveSetting to itself runs its setter again once cost and usage have
            // changed and SaveSettings has stored them.
            ecoTool.SaveSetting = ecoTool.SaveSetting;
            overlayWindow.Hide();
        }

        #endregion advanced settings

        #region enterprise

        /// <summary>
        /// Runs when the box loses focus. Any text that parses as int, zero and negatives included,
        /// is stored and saved. Otherwise the box is reset to the stored count, so typing "abc"
        /// brings back the previous number.
        /// </summary>
        internal void numberPCsBox_Leave(object sender, EventArgs e)
        {
            int numberPCs;
            if (int.TryParse(numberPCsBox.Text, out numberPCs))
            {
                ecoTool.NumberEnterprisePCs = numberPCs;
                ecoTool.SaveSettings();
            }
            numberPCsBox.Text = ecoTool.NumberEnterprisePCs.ToString();
            RefreshFigures();
        }

        /// <summary>
        /// Process.Start with an address opens it through the shell's default handler.
        /// </summary>
        private static void OpenAddress(string address)
        {
            try
            {
                Process.Start(address);
            }
            catch (Exception)
            {
                // no web browser on this machine
            }
        }

        #endregion enterprise

        #region about

        /// <summary>
        /// The version text is rebuilt on each open.
        /// </summary>
        private void aboutButton_Click(object sender, EventArgs e)
        {
            aboutBox.InfoText = MainResources.AboutInfoText + " " + PatchChecking.CurrentVersion();
            ShowPopup(aboutBox);
        }

        #endregion about

        #region account

        /// <summary>
        /// Either a successful StarGate login or a stored user name counts as logged in. In that
        /// case the account label takes the activate button's place at the same position.
        /// </summary>
        private void ShowAccount()
        {
            bool loggedIn = ecoTool.LoginStargate() || ecoTool.Username != null;
            activateButton.Visible = !loggedIn;
            accountLabel.Visible = loggedIn;
            // The community is added in brackets only when it is not empty: user "u1" in community
            // "c1" shows "u1 (c1)".
            accountLabel.Text = ecoTool.Username + (string.IsNullOrEmpty(ecoTool.CommunityName) ? "" : " (" + ecoTool.CommunityName + ")");
        }

        private void registerButton_Click(object sender, EventArgs e)
        {
            string result;
            // Checks run in order and stop at the first failure: empty user name or password,
            // empty confirmation, mismatch, then the two validators, whose result text becomes the
            // message.
            if (userNameBox.Text.Length == 0 || passwordBox.Text.Length == 0)
                registrationMessage.Text = MainResources.RegistrationFillinUserandPassword;
            else if (confirmPasswordBox.Text.Length == 0)
                registrationMessage.Text = MainResources.RegistrationPleaseConfirmPassword;
            else if (passwordBox.Text != confirmPasswordBox.Text)
                registrationMessage.Text = MainResources.RegistrationConfirmationPasswordMismatch;
            else if (!UserRegisteration.ValidateUsername(userNameBox.Text, out result) ||
                     !UserRegisteration.ValidatePassword(passwordBox.Text, out result))
                registrationMessage.Text = result;
            else
            {
                registrationMessage.Text = MainResources.RegistrationPleaseWait;
                // Refresh paints the wait text now, before the call below runs on the UI thread.
                registrationMessage.Refresh();
                try
                {
                    WebServiceReturnValue answer = ecoTool.RegisterUser(userNameBox.Text, passwordBox.Text, communityBox.Text).OutputData;
                    // Only success stores the name and community and swaps the popup for the
                    // account label.
                    if (answer.ErrorLevel == WebServiceErrorLevel.Success)
                    {
                        ecoTool.Username = userNameBox.Text;
                        ecoTool.CommunityName = communityBox.Text;
                        registrationPopup.Hide();
                        ShowAccount();
                    }
                    // This runs on success too, so the message ends up as the exception text or
                    // the error level's name.
                    registrationMessage.Text = answer.thrownException != null ? answer.thrownException.Message : answer.ErrorLevel.ToString();
                }
                catch (Exception ex)
                {
                    registrationMessage.Text = ex.Message;
                }
            }
        }

        #endregion account

        #region reporting and updates

        // runs on the timer's worker thread
        internal void uploadTimer_PeriodEnded(object sender, EventArgs e)
        {
            // Without a StarGate login, this period does no upload or update check.
            if (!ecoTool.LoginStargate())
                return;
            try
            {
                // The steps run in order, each waited on by Finish: upload the outbox, query the
                // server, and only on VersionConflict download a patch into the temp folder and
                // register it.
                Finish(Network.UploadOutbox(DebugInfos.ALL));
                if (Finish(Network.QueryServer(DebugInfos.ALL)).ErrorLevel == WebServiceErrorLevel.VersionConflict)
                {
                    WebServiceReturnValue download = Finish(Network.DownloadPatch(MainResources.PatchInfoProductname,
                        PatchChecking.CurrentVersion().ToString(), Path.GetTempPath(), DebugInfos.ALL));
                    // The patch is registered only if the download reports its file path.
                    if (download.ParsedData.ContainsKey("downloadedFilePath"))
                        PatchChecking.Register(download.ParsedData["downloadedFilePath"]);
                }
            }
            catch (Exception)
            {
                // Any failure in the chain, including exceptions rethrown by Finish, switches
                // StarGate off for the model.
                ecoTool.StargateEnabled = false;
            }
        }

        // waits for a StarGate call and raises what it threw
        private static WebServiceReturnValue Finish(AsyncOutput<WebServiceReturnValue> call)
        {
            // Join blocks the calling thread until the call's worker ends, so OutputData is
            // complete when read.
            call.Execution.Join();
            if (call.OutputData.thrownException != null)
                throw call.OutputData.thrownException;
            return call.OutputData;
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
                ecoTool.ProcessSystemGoSleep();
            else if (e.Mode == PowerModes.Resume)
                ecoTool.ProcessSystemReturnSleep();
        }

        /// <summary>
        /// Reports display off and on to the model, then always passes the message on so Windows
        /// still acts on it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // The system uses the low four bits of WParam, so they are masked off before
            // comparing; ecoTool is null for messages that arrive before Start.
            if (m.Msg == WM_SYSCOMMAND && (m.WParam.ToInt32() & 0xFFF0) == SC_MONITORPOWER && ecoTool != null)
            {
                // LParam 2 is handled as display off and -1 as display on; other values are
                // ignored.
                if (m.LParam.ToInt32() == 2)
                    ecoTool.ProcessMonitorOff();
                else if (m.LParam.ToInt32() == -1)
                    ecoTool.ProcessMonitorOn();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// SystemEvents is static and keeps its handlers, so the form unsubscribes. Deleting the id
        /// makes RunningInstance return null for later launches.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SIGNAL_LOCATION);
            // Passing false means no exception if the value is already gone.
            key.DeleteValue(INSTANCE_NAME, false);
            key.Flush();
            key.Close();
            base.OnFormClosed(e);
        }

        #endregion reporting and updates

        #region single instance

        /// <summary>
        /// Another running process of this program, or null.
        /// </summary>
        public static Process RunningInstance()
        {
            // CreateSubKey opens the key, creating it if it is absent, so this also works on a
            // first run.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SIGNAL_LOCATION);
            object id = key.GetValue(INSTANCE_NAME);
            key.Close();
            if (id == null)
                return null;

            Process current = Process.GetCurrentProcess();
            try
            {
                Process process = Process.GetProcessById((int)id);
                // The id check rejects this very process. Comparing executable paths rejects an id
                // now reused by another program.
                if (process.Id != current.Id && process.MainModule.FileName == current.MainModule.FileName)
                    return process;
            }
            catch (ArgumentException)
            {
                // it has ended
            }
            catch (InvalidOperationException)
            {
                // it ended meanwhile
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // another user's or a protected process, not this program's window
            }
            return null;
        }

        /// <summary>
        /// Tells the running window to show itself.
        /// </summary>
        public static void SignalShowUI()
        {
            Signal(SIGNAL_SHOWUI);
        }

        /// <summary>
        /// Tells the running window to close.
        /// </summary>
        public static void SignalShutdown()
        {
            Signal(SIGNAL_SHUTDOWN);
        }

        /// <summary>
        /// This overwrites any signal not yet picked up; the running window reads it within about
        /// 500 ms.
        /// </summary>
        private static void Signal(string signal)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SIGNAL_LOCATION);
            key.SetValue(SIGNAL_NAME, signal);
            key.Flush();
            key.Close();
        }

        /// <summary>
        /// Each signal acts once because its value is deleted before acting on it; an unknown
        /// signal text is deleted and ignored.
        /// </summary>
        private void signalTimer_Tick(object sender, EventArgs e)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SIGNAL_LOCATION);
            object signal = key.GetValue(SIGNAL_NAME);
            if (signal != null)
            {
                key.DeleteValue(SIGNAL_NAME);
                key.Flush();
            }
            key.Close();

            if (SIGNAL_SHOWUI.Equals(signal))
            {
                // Show, then the Normal state, brings back a window that was hidden or minimised
                // before Activate puts it in front.
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
            }
            else if (SIGNAL_SHUTDOWN.Equals(signal))
            {
                Close();
            }
        }

        #endregion single instance
    }
}
