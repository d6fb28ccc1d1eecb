/*
 * Keeps the tool's power-saving state in one lazily created EcoTool. Construction stamps the
 * first-run date on first launch, builds the power-settings, usage, wattage and inventory helpers,
 * configures the network SDK and reads any registered user. LoadSettings must follow before the
 * savings figures, enqueue methods or setting changes are used, since it fills the preset schemes,
 * the device inventory and the fixed baseline usage. Savings compare a PowerUsage for the active
 * scheme with that baseline through Calculator. Changing the savings setting persists it, applies
 * the scheme, queues the values through the SDK and raises SavingsSettingChanged with the new
 * scheme index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool {
	#region OnSavingsSetting event

	/// <summary>
	/// Subscribers receive the new scheme index boxed in SavingsSettingChanged.SavingsSetting, so
	/// they must cast it back to int.
	/// </summary>
	public delegate void OnSavingsSetting(SavingsSettingChanged e);

	public class SavingsSettingChanged {

        private object savingsSetting;

        public SavingsSettingChanged(object setting) {
            savingsSetting = setting;
        }

        public object SavingsSetting {
            get {
                return savingsSetting;
            }
        }
    }
    #endregion

    public class EcoTool {

		#region instance variables

        /// <summary>
        /// Persisted user settings. Changes made through the properties below stay in memory until
        /// SaveSettings, or the first-run block, calls Save.
        /// </summary>
        private user userSettings = new user();

		private static EcoTool instance;
		

		private PowerSettingsManager powerSettings;
        private DeviceInventoryManager deviceInventoryManager;
        private DeviceInventory deviceInventory;
        private PowerSettingsCollection presetPowerSettings;
		private PowerSetting currentScheme;
		private UsageProfile usageProfile;
        private SystemWattage systemWattage;
        /// <summary>
        /// Usage for the default baseline scheme, built once in LoadSettings. Every savings figure
        /// subtracts it, so it must exist before those properties are read.
        /// </summary>
        private PowerUsage baselineUsage;
        
		private int currentSchemeId;

        private bool loggedIn;

        /// <summary>
        /// Starts true and is turned off by configuration, registration or reporting failures;
        /// ProcessSliderSettingChanged skips reporting while it is false.
        /// </summary>
        private bool stargateEnabled = true;
        private OnSavingsSetting savingsSettingHandler;
        private string userName;
        private string passwordHash;
        private string communityName;
        private int numberPCs;
        private Guid clientguid;

        private bool userRegistered;

		/// <summary>
		/// Milliseconds passed to Join in RegisterUser, so registration waits up to 50 seconds.
		/// </summary>
		private readonly int serverTimeout = 50000;
		private readonly int timerHours = 24;
        public UpdateTimer uploadTimer;

        /// <summary>
        /// Usage for the scheme in effect. The savings properties build it lazily, and SaveSetting
        /// or ApplySetting rebuild it whenever they change the scheme.
        /// </summary>
        private PowerUsage powerUsage;

		#endregion
		
		private EcoTool() {
            // A DateTime that was never set has year 1, so this branch runs only on the first
            // launch and stamps the current time as the first-run date.
            if (userSettings.FirstRunDateTime.Year == 1) { 
                userSettings.FirstRunDateTime = DateTime.Now;
                userSettings.Save();
                // Keeps the scheme that was active before the tool changes it.
                userSettings.Previous_PowerScheme_GUID = PowerSettingsManager.GetActiveSchemeID();
            }

            //make the power settings manager
            powerSettings = new PowerSettingsManager();


            //make the usage profile
            usageProfile = new UsageProfile(userSettings.Hours, userSettings.Days, userSettings.PowerCost);

            //make the system wattage
            systemWattage = new SystemWattage();

            //device inventory
            deviceInventoryManager = new DeviceInventoryManager();

            //configure the StargateSDK
            SetStargateConfiguration(userSettings.ServerURL, PatchChecking.CurrentVersion().ToString());

            GetRegisteredUser();
		}

		/// <summary>
		/// singleton instance
		/// </summary>
		public static EcoTool Instance {
			get {
				// Double-checked locking: the unlocked test skips the lock once the instance
				// exists. The second test inside the lock stops two threads that both saw null
				// from each building an instance.
				if (instance == null)
				{
					// _instanceLock is a static field with an initializer, so it is set before
					// this getter first runs.
					lock (_instanceLock)
					{
						if (instance == null)
							instance = new EcoTool();
					}
				}

				return instance;
			}
		}



		#region main exposed methods 
		//loads the preset power settings, the device inventory and the baseline usage

		public void LoadSettings() {

			//generate the preset lists and do method calls to get the current battery settings
			presetPowerSettings = powerSettings.PresetPowerSettings;

            // The stored setting is an sbyte (see the SaveSetting setter) and serves as an index
            // into the preset schemes.
            this.currentSchemeId = Convert.ToInt32(userSettings.SavingSetting);
			this.currentScheme = this.presetPowerSettings[currentSchemeId];

            // When VersionValidator's check returns true, the OS scheme is left untouched, though
            // currentScheme still reflects the saved choice.
            if (!VersionValidator.IsSurveyorEnterpriseRunning())
                powerSettings.CurrentScheme = currentScheme;

			NumberEnterprisePCs = userSettings.NumberPCs;
			uploadTimer = new UpdateTimer(userSettings.FirstRunDateTime, 0, timerHours, 0, 0);

            systemWattage.Initialize();

            //load device inventory
            deviceInventoryManager.Initialize();
            // Must follow Initialize, because GetDeviceInventory asserts that the WMI queries have
            // run.
            deviceInventory = deviceInventoryManager.GetDeviceInventory();
            // GetDeviceInventory never sets this flag, so the saved user choice supplies it.
            deviceInventory.PSU80Plus = userSettings.PSU80Plus;

            //Setup the baseline usage
            baselineUsage = new PowerUsage(PowerSettingsManager.DefaultBaseline, usageProfile, deviceInventory);
            baselineUsage.Initialize();

		}

        /// <summary>
        /// Needs LoadSettings first for deviceInventory. All items share one try, so a
        /// NotAdministratorException stops the remaining items and is swallowed. Buffer-size and
        /// enqueue failures, and any other exception, reach the caller.
        /// </summary>
        public void EnqueueOSandDevices()
        {

            //put the device inventory
            try
            {
                //Baseboard
                Network.EnqueueDeviceInventory("BaseBoardID",
                    "", deviceInventory.BaseBoardID, "1" , 0, "", "");
                //processor
                Network.EnqueueDeviceInventory("Processor", "", deviceInventory.ProcessorName, "1", 0, "", "");
                


                //PSU80Plus
                Network.EnqueueDeviceInventory("PSU80Plus", "", deviceInventory.PSU80Plus.ToString(), "1", 0, "", "");

                //putting monitors
                foreach (DeviceInventory.MonitorInventory monitor in deviceInventory.Monitors)
                {
                    Network.EnqueueDeviceInventory("Monitor", "", monitor.MonitorName, "1", 0, "", "");
                }


                // add OS
                {
                    string os = Environment.OSVersion.ToString();
                    Network.EnqueueApplicationInfo("OperatingSystem", os, "");
                }
            }
            catch (NotAdministratorException)    // dont do anything
            {
                // Ignore
            }
            catch (Seltenix.StarGate.StarGatePrivate.BufferSizeException)
            {
                throw;
            }
            catch (Seltenix.StarGate.StarGatePrivate.EnqueueException)
            {
                throw;
            }
        }

        private void SetStargateConfiguration(string serverURI, string productVersion) {

            float pollTimeout = 0.05f;

			PatchInfo p = new PatchInfo();
			p.ProductVersion = productVersion;
			p.ProductName = MainResources.PatchInfoProductname;
            // GetEnvironmentVariable returns null when windir is not defined.
            p.FilePath = System.Environment.GetEnvironmentVariable("windir");
			        
			// Try to set the configuration and catch errors
			try
			{
				// An invalid URL or an ArgumentException only turns StargateEnabled off. Any other
				// exception leaves this method and, since the constructor calls it, the Instance
				// getter.
				Network.SetConfiguration(serverURI, pollTimeout, p);
			}
			catch (InvalidStarGateUrlExpressionException)
			{
				StargateEnabled = false;
			}
            catch (System.ArgumentException)
            {
                // defensive programming: this sometimes happens for reasons unknown
                StargateEnabled = false;
            }
		}
		
		///<summary>
		/// Returns true when a registered user name and password hash are available.
		/// </summary>
		/// <returns></returns>

		public bool LoginStargate() {
			
			// Only checks that GetRegisteredUser produced both credentials. No server call is
			// made, and loggedIn is never set back to false here.
			if ( Username != null && passwordHash != null ) {
				loggedIn = true;
				return true;
			}
            
			return false;
		}

        
        /// <summary>
        /// Method for obtaining the username and community registered on the current machine
        /// </summary>
        private void GetRegisteredUser()
        {
            // Try to load the user info from the registry
            try
            {
                // Each listed exception marks the user as unregistered and returns early; any
                // other exception propagates to the constructor.
                Network.GetRegisteredUser(out userName, out passwordHash, out communityName, out clientguid);
            }
            catch (RegisterUserException)
            {
                userRegistered = false;
                return;
            }
            catch (System.IO.FileNotFoundException)
            {
                userRegistered = false;
                return;
            }
            catch (System.IO.IOException)
            {
                userRegistered = false;
                return;
            }
            catch (System.FieldAccessException)
            {
                userRegistered = false;
                return;
            }
            userRegistered = true;
        }

		/// <summary>
		/// User's savings settings level.  Sets the power profiles.
		/// </summary>
		/// 

		public int SaveSetting {
			get {
				return this.currentSchemeId;
			}
			set {
                // The lookup comes first, so if the index is rejected nothing else has changed
                // yet.
                currentScheme = presetPowerSettings[value];
                currentSchemeId = value;
				
                // Convert.ToSByte accepts only -128 through 127, the range the stored setting can
                // hold.
                userSettings.SavingSetting = Convert.ToSByte(value);
                powerSettings.CurrentScheme = currentScheme;
                // The order is: persist, then rebuild powerUsage for the new scheme, then report
                // and notify, so subscribers read savings already based on the new scheme.
                SaveSettings();

                powerUsage = new PowerUsage(powerSettings.CurrentScheme,usageProfile,deviceInventory);
                powerUsage.Initialize();
				SavingsSettingChanged();
			}
		}

		/// <summary>
		/// Previews a scheme. It changes currentScheme and powerUsage, so the minute and savings
		/// properties follow the preview, but currentSchemeId, the saved setting and the OS scheme
		/// stay as they were.
		/// </summary>
		public int ApplySetting {
			set {
				this.currentScheme = presetPowerSettings[value];
                powerUsage = new PowerUsage(currentScheme, usageProfile, deviceInventory);
                powerUsage.Initialize();
			}
		}

		/// <summary>
		/// Timeouts are held in seconds, and integer division truncates: 90 seconds reads as 1
		/// minute, and anything under 60 reads as 0.
		/// </summary>
		public uint IdleMinutesAC {
			get {
                // convert to minutes
                return (currentScheme.IdleTimeoutAc / 60);
            }
		}

		public uint VideoMinutesAC {
			get {
                // convert to minutes
                return (currentScheme.VideoTimeoutAc / 60);
            }
		}

		public uint DiskMinutesAC {
			get {
                // convert to minutes
                return (currentScheme.DiskTimeoutAc / 60);
            }
		}

		/// <summary>
		/// DollarSavings reads this value directly. The setter changes only the in-memory user
		/// settings and does not touch the usage profile or powerUsage.
		/// </summary>
		public double PowerCost {
			get {
                return userSettings.PowerCost;

			}
			set {
                userSettings.PowerCost = value;
                
			}
		}

		/// <summary>
		/// Writes both the saved settings and the live usage profile. powerUsage is not recreated
		/// here, only by SaveSetting, ApplySetting or the lazy getters when it is null.
		/// </summary>
		public double DaysUse {
			get {
                return usageProfile.DaysPerWeekUsed;
            }
			set {
                userSettings.Days = value;
                usageProfile.DaysPerWeekUsed = value;
			}
		}

		public double HoursUse {
			get
			{
                return usageProfile.HoursPerDayUsed;
			}
			set {
                userSettings.Hours = value;
                usageProfile.HoursPerDayUsed = value;
			}
		}

        public double DollarSavings
        {
			get
			{
				// For example, 150 kWh saved at a cost of 0.12 per kWh gives 18.
				return ( KWhSavings * PowerCost );
			}
		}

        public double KWhSavings
        {
			get {
                // Built from powerSettings.CurrentScheme rather than currentScheme; the two can
                // differ when LoadSettings skipped applying the saved scheme.
                if (powerUsage == null)
                {
                    powerUsage = new PowerUsage(powerSettings.CurrentScheme, usageProfile, deviceInventory);
                    powerUsage.Initialize();
                }

                // Needs baselineUsage from LoadSettings; while it is still null, the AssertHelper
                // check in Calculator fails.
                return (Calculator.AnnualkWhSavings(baselineUsage, powerUsage));
            }
		}

        public double Co2Savings
        {
            get
            {
                // Each conversion property re-reads KWhSavings and scales it by Calculator's fixed
                // factor.
                return Calculator.PoundsCO2FromkWh(KWhSavings);
            }
        }

        public double BarrelsOilSavings
        {
            get
            {
                return Calculator.BarrelsOilFromkWh(KWhSavings);
            }
        }

        public double LitersOilSavings
        {
            get
            {
                return Calculator.LitersOilFromkWh(KWhSavings);
            }
        }

        public double MilesDrivenSavings
        {
            get
            {
                return Calculator.MilesDrivenFromkWh(KWhSavings);
            }
        }

        public double SeedlingsGrownSavings
        {
            get
            {
                return Calculator.SeedlingsGrownFromkWh(KWhSavings);
            }
        }



        /// <summary>
        /// Reports the values first, then invokes subscribers with the current scheme index.
        /// </summary>
        protected void SavingsSettingChanged()
        {

            // Handle telling surveyor what the slider values, idle, video and disk timeouts (in seconds) are
			ProcessSliderSettingChanged();

            if (savingsSettingHandler != null)
                savingsSettingHandler(new SavingsSettingChanged(currentSchemeId));
         
        }


        public void ProcessMonitorOff() {
            // These enqueue calls are not wrapped, so SDK exceptions reach the caller and
            // StargateEnabled is not changed.
            Network.EnqueuePowerStateTransition("MonitorOff", DateTime.Now);
        }

        public void ProcessMonitorOn() {
            Network.EnqueuePowerStateTransition("MonitorOn", DateTime.Now);
        }

        public void ProcessSystemReturnSleep()
        {
            try
            {
                Network.EnqueuePowerStateTransition("SystemResume", DateTime.Now);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ProcessSystemGoSleep()
        {
            try
            {
                Network.EnqueuePowerStateTransition("SystemSleep", DateTime.Now);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void ProcessSliderSettingChanged()
        {
            try
            {
                // Any failure among the seven enqueues turns StargateEnabled off, so later calls
                // skip reporting until something sets it to true again.
                if (StargateEnabled)
                {
					Network.EnqueueUserPolicyChoice("slider", this.SaveSetting.ToString ());
					Network.EnqueueUserPolicyChoice("UsageProfile.DaysPerWeek", usageProfile.DaysPerWeekUsed.ToString());
					Network.EnqueueUserPolicyChoice("UsageProfile.HoursPerDay", usageProfile.HoursPerDayUsed.ToString());
					Network.EnqueueUserPolicyChoice("UsageProfile.CostPower", this.PowerCost.ToString());
					// These three report the raw timeouts in seconds, unlike the minute properties
					// above.
					Network.EnqueueUserPolicyChoice("PowerScheme.SystemSleepsSeconds", currentScheme.IdleTimeoutAc.ToString());
					Network.EnqueueUserPolicyChoice("PowerScheme.MonitorSleepsSeconds", currentScheme.VideoTimeoutAc.ToString());
					Network.EnqueueUserPolicyChoice("PowerScheme.HardDriveSpindownSeconds", currentScheme.DiskTimeoutAc.ToString());
                }
            }
            catch (Exception)
            {
                StargateEnabled = false;
            }
        }



        #endregion

        #region SDK method wrappers

        // Wrappers to handle error for Surveyor network methods and 
        // disable Stargate if any errors occur
        public AsyncOutput<WebServiceReturnValue> RegisterUser(
            string usernameSet, string passwordSet, string communitySet)
        {
            // Argument and null errors are rethrown without touching StargateEnabled; anything
            // else turns it off first. ArgumentOutOfRangeException must stay above
            // ArgumentException, because C# rejects a catch for a derived type placed after its
            // base.
            AsyncOutput<WebServiceReturnValue> registration = null;
            try
            {

                registration = Network.RegisterUser(usernameSet,passwordSet, communitySet, DebugInfos.ALL);
            }
            catch (Seltenix.StarGate.StarGatePrivate.NullException)
            {
                throw;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (System.ArgumentException)
            {
                throw;
            }
            catch (Exception)
            {
                StargateEnabled = false;
                throw;
            }

           // Waits up to serverTimeout (50 seconds) for the asynchronous call. A finished call is
           // returned as is, without checking its value, so the caller must check it; a call still
           // running produces a TimeoutException.
           if (registration.Execution.Join(serverTimeout))
           {
               //succeeded so we should try to write this user info to surveyor
               return registration;
           }

           throw new TimeoutException("surveyor server connection timeout");



        }





        public void SaveSettings() {
            try
            {
                userSettings.Save();
            }
            catch (Exception)
            {
                throw;
            }
            
        }
        #endregion

        #region ECOTOOL specific properties attributes

        /// <summary>
        /// user logged in
        /// </summary>
        public bool LoggedIn {
			get {
				// True only after LoginStargate has succeeded.
				return loggedIn;
			}
		}

        public string Username
        {
            get
            {
                return userName;
			}
			set 
			{
			    userName = value;
			}
		}

        public string CommunityName
        {
            get
            {
                return communityName;
            }
            set
            {
                communityName = value;
            }
        }

        public double SystemKWHSavings
        {
            get
            {
                if (powerUsage == null)
                {
                    powerUsage = new PowerUsage(powerSettings.CurrentScheme, usageProfile, deviceInventory);
                    powerUsage.Initialize();
                }

                return (Calculator.AnnualSystemKWHSavings(baselineUsage, powerUsage));
                
            }
        }

        public double DisplayKWHSavings
        {
            get
            {
                if (powerUsage == null)
                {
                    powerUsage = new PowerUsage(powerSettings.CurrentScheme, usageProfile, deviceInventory);
                    powerUsage.Initialize();
                }

                return (Calculator.AnnualDisplayKWHSavings(baselineUsage, powerUsage));
                
            }
        }

        /// <summary>
        /// if the user enters a number of PCs, then it should be saved
        /// so its easier to offer to surveyor
        /// </summary>
        public int NumberEnterprisePCs {
			get {
				return numberPCs;
			}
			set {
				numberPCs = value;
                // Kept in memory and in the user settings; it is written out on the next
                // SaveSettings.
                userSettings.NumberPCs = value;
			}
		}

        /// <summary>
        /// if stargate fails then this needs to happen
        /// </summary>
        public bool StargateEnabled
        {
            get
            {
                return stargateEnabled;
            }
            set
            {
                stargateEnabled = value;
            }
        }

        public string HowCanIDoMore
        {
            get
            {
                return userSettings.HowCanIDoMore;
            }
        }

        public string EnterprisePartnership {
			get {
				return userSettings.EnterprisePartnership;
			}
		}

        public bool PSU80Plus
        {
            get
            {
                return userSettings.PSU80Plus;
            }
            set
            {
                // deviceInventory exists only after LoadSettings, so this setter needs that call
                // first; powerUsage is not rebuilt here.
                deviceInventory.PSU80Plus = value;
                userSettings.PSU80Plus = value;
            }
        }

		/// <summary>
		/// raised when the savings setting changes
		/// </summary>
        public event OnSavingsSetting SavingsSettingEvent
        {
            // Synchronized on an instance accessor locks the EcoTool object, so concurrent
            // subscriptions do not lose updates to the delegate field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                savingsSettingHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                savingsSettingHandler -= value;
            }
        }
		#endregion


		#region private variables / methods


		private static object _instanceLock = new object();

        #endregion
    }
}
