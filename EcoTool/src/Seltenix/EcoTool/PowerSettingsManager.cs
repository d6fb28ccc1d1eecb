/*
 * Wraps a native power-utility library that comes in two builds, one loaded from a Vista subfolder
 * and one from an XP subfolder. It picks between them by testing whether the Windows major version
 * equals 6. An instance builds eleven preset timeout profiles in its constructor and exposes them
 * as PowerSetting objects. Whenever CurrentScheme is assigned, it writes the chosen setting to the
 * system as a new power scheme. The static methods activate, delete and query schemes by GUID
 * string without an instance, and repeat the version test on every call. Instance and static paths
 * share no managed state; only the native library holds the schemes they act on.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// Holds the preset profiles and the currently applied setting, and routes every native call to
    /// the Vista or XP build of the library.
    /// </summary>
    public class PowerSettingsManager
    {
        /// <summary>
        /// P/Invoke declarations for the build of the library in the Vista subfolder. A DllImport
        /// library is bound on the first call into it, so a process that only ever takes the XP
        /// path never loads this file.
        /// </summary>
        internal class OSPowerUtilsVista
        {
            /// <summary>
            /// The relative path means the library is looked up in a Vista folder beside the
            /// application's search location, not in a system directory.
            /// </summary>
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "SetScheme")]
            public static extern void SetScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string strID
            );
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "DeleteScheme")]
            public static extern void DeleteScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string strID
            );
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "GetActiveSchemeID")]
            public static extern void GetActiveSchemeID(
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder currentID
            );
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "GetSchemeSettings")]
            public static extern bool GetSchemeSettings(
                [MarshalAs(UnmanagedType.LPWStr)] string guid,
                ref PROFILE_SCHEME profile
            );
            /// <summary>
            /// Fills three string buffers and eight timeout values from the active Windows scheme.
            /// The caller must size the StringBuilders beforehand, because native code writes into
            /// their existing capacity.
            /// </summary>
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "GetCurrentWindowsSettings")]
            public static extern bool GetCurrentWindowsSettings(
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder description,
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder guid,
                bool lockOnResume,
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder name,
                ref uint idleTimeoutAc,
                ref uint videoTimeoutAc,
                ref uint diskTimeoutAc,
                ref uint hibernateTimeoutAc,
                ref uint idleTimeoutDc,
                ref uint videoTimeoutDc,
                ref uint diskTimeoutDc,
                ref uint hibernateTimeoutDc
            );
            /// <summary>
            /// All eight timeouts are plain uint in the order idle, video, disk, hibernate for AC,
            /// then the same four for DC. Swapping two arguments still compiles, so callers must
            /// keep this exact order.
            /// </summary>
            [DllImport("Vista\\OSPowerUtils.dll", EntryPoint = "CreateNewScheme")]
            public static extern bool CreateNewScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string description,
                [MarshalAs(UnmanagedType.LPWStr)] string guid,
                bool lockOnResume,
                [MarshalAs(UnmanagedType.LPWStr)] string name,
                uint idleTimeoutAc,
                uint videoTimeoutAc,
                uint diskTimeoutAc,
                uint hibernateTimeoutAc,
                uint idleTimeoutDc,
                uint videoTimeoutDc,
                uint diskTimeoutDc,
                uint hibernateTimeoutDc
            );
        }
        /// <summary>
        /// Same entry points as the Vista class, but bound to the library in the XP subfolder.
        /// </summary>
        internal class OSPowerUtilsXP
        {
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "SetScheme")]
            public static extern void SetScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string strID
            );
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "DeleteScheme")]
            public static extern void DeleteScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string strID
            );
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "GetActiveSchemeID")]
            public static extern void GetActiveSchemeID(
                [MarshalAs(UnmanagedType.LPWStr)] StringBuilder currentID
            );
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "GetSchemeSettings")]
            public static extern bool GetSchemeSettings(
                [MarshalAs(UnmanagedType.LPWStr)] string guid,
                ref PROFILE_SCHEME profile
            );
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "GetCurrentWindowsSettings")]
            public static extern bool GetCurrentWindowsSettings(
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder description,
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder guid,
                bool lockOnResume,
                [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder name,
                ref uint idleTimeoutAc,
                ref uint videoTimeoutAc,
                ref uint diskTimeoutAc,
                ref uint hibernateTimeoutAc,
                ref uint idleTimeoutDc,
                ref uint videoTimeoutDc,
                ref uint diskTimeoutDc,
                ref uint hibernateTimeoutDc
            );
            [DllImport("XP\\OSPowerUtils.dll", EntryPoint = "CreateNewScheme")]
            public static extern bool CreateNewScheme(
                [MarshalAs(UnmanagedType.LPWStr)] string description,
                [MarshalAs(UnmanagedType.LPWStr)] string guid,
                bool lockOnResume,
                [MarshalAs(UnmanagedType.LPWStr)] string name,
                uint idleTimeoutAc,
                uint videoTimeoutAc,
                uint diskTimeoutAc,
                uint hibernateTimeoutAc,
                uint idleTimeoutDc,
                uint videoTimeoutDc,
                uint diskTimeoutDc,
                uint hibernateTimeoutDc
            );
        }

        /// <summary>
        /// Filled once by Load with one PowerSetting per preset profile, in index order 0 to 10.
        /// </summary>
        protected PowerSettingsCollection presetPowerSettings = new PowerSettingsCollection();
        /// <summary>
        /// Set only in Load and read only by ApplyPowerScheme. The static methods ignore it and
        /// call IsVista themselves.
        /// </summary>
        private bool               osVersionVista;
        /// <summary>
        /// Preset profiles. PROFILE_SCHEME must be a value type, because Load assigns fields on
        /// array elements without creating them first.
        /// </summary>
        private PROFILE_SCHEME[]   schemes;

        /// <summary>
        /// The last setting assigned through CurrentScheme. Until then it is a PowerSetting built
        /// from a default PROFILE_SCHEME.
        /// </summary>
        protected PowerSetting currentSetting;
        /// <summary>
        /// Sizes the preset array, and Count reports it. Load writes indexes 0 to 10 by hand, so a
        /// smaller value makes Load throw IndexOutOfRangeException, and a larger one leaves extra
        /// presets with default fields.
        /// </summary>
        private readonly int schemeCount = 11;

        /// <summary>
        /// Load runs here so the presets and the OS flag are ready before any CurrentScheme
        /// assignment can reach ApplyPowerScheme.
        /// </summary>
        public PowerSettingsManager()
        {
            Load();
        }

        public int Count
        {
            get { return schemeCount; }
        }

        // the available power settings
        public PowerSettingsCollection PresetPowerSettings
        {
            get
            { return presetPowerSettings; }
        }

        // the power setting the user has selected
        public PowerSetting CurrentScheme
        {
            // Returns the stored setting without reading anything back from Windows.
            get { return currentSetting; }
            // The field is updated before the native call. If ApplyPowerScheme throws,
            // CurrentScheme already returns the new value, and its bool result is discarded here
            // either way.
            set
            {
                currentSetting = value;
                ApplyPowerScheme(currentSetting);
            }
        }

        // the method to apply power settings
        protected bool ApplyPowerScheme(PowerSetting scheme)
        {
            // The GUID for the new scheme comes from this object's
            // Powersettings_ApplyPowerScheme_GUID value. Every call therefore passes the same GUID
            // as long as that value is unchanged.
            user currentUser = new user();
   
            // new Guid(string) throws FormatException if the stored value is not a valid GUID.
            // id.ToString() later yields the hyphenated 32-digit form.
            Guid id = new Guid(currentUser.Powersettings_ApplyPowerScheme_GUID);

            // Copies the setting field by field into the interop struct; the native call then
            // takes the timeouts from this copy.
            PROFILE_SCHEME selectedScheme = new PROFILE_SCHEME();
            selectedScheme.diskTimeoutAc = scheme.DiskTimeoutAc;
            selectedScheme.diskTimeoutDc = scheme.DiskTimeoutDc;
            selectedScheme.hibernateTimeoutAc = scheme.HibernateTimeoutAc;
            selectedScheme.hibernateTimeoutDc = scheme.HibernateTimeoutDc;
            selectedScheme.idleTimeoutAc = scheme.IdleTimeoutAc;
            selectedScheme.idleTimeoutDc = scheme.IdleTimeoutDc;
            selectedScheme.name = scheme.Name;
            selectedScheme.schemeId = scheme.SchemeID;
            selectedScheme.videoTimeoutAc = scheme.VideoTimeoutAc;
            selectedScheme.videoTimeoutDc = scheme.VideoTimeoutDc;

            bool created;
            try
            {
                if (osVersionVista)
                {
                    // Passes the resource scheme name as the description, the setting's own name
                    // as the name, and true for lockOnResume.
                    created = OSPowerUtilsVista.CreateNewScheme(
                        MainResources.PowerSchemeName,
                        id.ToString(),
                        true,
                        selectedScheme.name,
                        selectedScheme.idleTimeoutAc,
                        selectedScheme.videoTimeoutAc,
                        selectedScheme.diskTimeoutAc,
                        selectedScheme.hibernateTimeoutAc,
                        selectedScheme.idleTimeoutDc,
                        selectedScheme.videoTimeoutDc,
                        selectedScheme.diskTimeoutDc,
                        selectedScheme.hibernateTimeoutDc
                  );
                }
                else
                {
                    created = OSPowerUtilsXP.CreateNewScheme(
                        MainResources.PowerSchemeName,
                        id.ToString(),
                        true,
                        selectedScheme.name,
                        selectedScheme.idleTimeoutAc,
                        selectedScheme.videoTimeoutAc,
                        selectedScheme.diskTimeoutAc,
                        selectedScheme.hibernateTimeoutAc,
                        selectedScheme.idleTimeoutDc,
                        selectedScheme.videoTimeoutDc,
                        selectedScheme.diskTimeoutDc,
                        selectedScheme.hibernateTimeoutDc
                   );
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // True or false exactly as the native CreateNewScheme returned it.
            return created;
        }

        /// <summary>
        /// Builds a new PowerSetting on every read, so callers can change the result without
        /// touching a shared instance. All timeouts are zero, which PowerUsage treats as never
        /// sleeping.
        /// </summary>
        public static PowerSetting DefaultBaseline
        {
            get
            {
                // set up a baseline power setting - never sleeps
                PowerSetting settings =new PowerSetting();
                settings.DiskTimeoutAc = 0;
                settings.DiskTimeoutDc = 0;
                settings.HibernateTimeoutAc =0;
                settings.HibernateTimeoutDc = 0;
                settings.IdleTimeoutAc = 0;
                settings.IdleTimeoutDc = 0;
                settings.Name = "";
                settings.SchemeID = 0;
                settings.VideoTimeoutAc = 0;
                settings.VideoTimeoutDc = 0;
                return settings;
            }
        }

        // set up the preset schemes and get current settings
        protected void Load()
        {
            schemes = new PROFILE_SCHEME[schemeCount];

            // Preset 0 has every timeout at zero, the same timeouts as DefaultBaseline.
            schemes[0].videoTimeoutAc = 0;
            schemes[0].idleTimeoutAc = 0;
            schemes[0].diskTimeoutAc = 0;
            schemes[0].hibernateTimeoutAc =0;
            schemes[0].videoTimeoutDc = 0;
            schemes[0].idleTimeoutDc = 0;
            schemes[0].diskTimeoutDc =0;
            schemes[0].hibernateTimeoutDc = 0;
            schemes[0].name = MainResources.PowerSchemeName;

            // From preset 1 to preset 10, the AC video timeout falls from 9600 to 60 and the AC
            // idle timeout falls from 16000 to 120. The index therefore orders presets from
            // longest to shortest AC timeouts.
            schemes[1].videoTimeoutAc = 9600;
            schemes[1].idleTimeoutAc = 16000;
            schemes[1].diskTimeoutAc = 16000;
            // Hibernate timeouts are zero in every preset, for both AC and DC.
            schemes[1].hibernateTimeoutAc = 0;
            schemes[1].videoTimeoutDc = 12000;
            schemes[1].idleTimeoutDc = 27000;
            schemes[1].diskTimeoutDc = 27000;
            schemes[1].hibernateTimeoutDc = 0;
            schemes[1].name = MainResources.PowerSchemeName;

            schemes[2].videoTimeoutAc = 4800;
            schemes[2].idleTimeoutAc = 9000;
            schemes[2].diskTimeoutAc = 9000;
            schemes[2].hibernateTimeoutAc = 0;
            schemes[2].videoTimeoutDc = 4800;
            schemes[2].idleTimeoutDc = 9000;
            schemes[2].diskTimeoutDc = 9000;
            schemes[2].hibernateTimeoutDc = 0;
            schemes[2].name = MainResources.PowerSchemeName;

            schemes[3].videoTimeoutAc = 3600;
            schemes[3].idleTimeoutAc = 6000;
            schemes[3].diskTimeoutAc = 6000;
            schemes[3].hibernateTimeoutAc = 0;
            // DC values do not follow the AC trend; preset 3 drops to 300 and 600 here while its
            // AC values are 3600 and 6000.
            schemes[3].videoTimeoutDc = 300;
            schemes[3].idleTimeoutDc = 600;
            schemes[3].diskTimeoutDc = 600;
            schemes[3].hibernateTimeoutDc = 0;
            schemes[3].name = MainResources.PowerSchemeName;

            schemes[4].videoTimeoutAc = 2400;
            schemes[4].idleTimeoutAc = 4800;
            schemes[4].diskTimeoutAc = 4800;
            schemes[4].hibernateTimeoutAc = 0;
            schemes[4].videoTimeoutDc = 2400;
            schemes[4].idleTimeoutDc = 4800;
            schemes[4].diskTimeoutDc = 4800;
            schemes[4].hibernateTimeoutDc = 0;
            schemes[4].name =MainResources.PowerSchemeName;

            schemes[5].videoTimeoutAc = 1200;
            schemes[5].idleTimeoutAc = 3600;
            schemes[5].diskTimeoutAc = 3600;
            schemes[5].hibernateTimeoutAc = 0;
            schemes[5].videoTimeoutDc = 1200;
            schemes[5].idleTimeoutDc = 600;
            schemes[5].diskTimeoutDc = 600;
            schemes[5].hibernateTimeoutDc = 0;
            schemes[5].name = MainResources.PowerSchemeName;

            schemes[6].videoTimeoutAc = 720;
            schemes[6].idleTimeoutAc = 900;
            schemes[6].diskTimeoutAc = 900;
            schemes[6].hibernateTimeoutAc = 0;
            schemes[6].videoTimeoutDc = 720;
            schemes[6].idleTimeoutDc = 600;
            schemes[6].diskTimeoutDc = 600;
            schemes[6].hibernateTimeoutDc = 0;
            schemes[6].name = MainResources.PowerSchemeName;

            schemes[7].videoTimeoutAc = 240;
            schemes[7].idleTimeoutAc = 600;
            schemes[7].diskTimeoutAc = 600;
            schemes[7].hibernateTimeoutAc = 0;
            schemes[7].videoTimeoutDc = 240;
            schemes[7].idleTimeoutDc = 600;
            schemes[7].diskTimeoutDc = 600;
            schemes[7].hibernateTimeoutDc = 0;
            schemes[7].name = MainResources.PowerSchemeName;

            schemes[8].videoTimeoutAc = 180;
            schemes[8].idleTimeoutAc = 300;
            schemes[8].diskTimeoutAc = 300;
            schemes[8].hibernateTimeoutAc = 0;
            schemes[8].videoTimeoutDc = 300;
            schemes[8].idleTimeoutDc = 600;
            schemes[8].diskTimeoutDc = 600;
            schemes[8].hibernateTimeoutDc = 0;
            schemes[8].name = MainResources.PowerSchemeName;

            schemes[9].videoTimeoutAc = 120;
            schemes[9].idleTimeoutAc = 240;
            // From preset 9 on, the AC disk timeout stays at 300 while the AC idle timeout keeps
            // shrinking.
            schemes[9].diskTimeoutAc = 300;
            schemes[9].hibernateTimeoutAc = 0;
            schemes[9].videoTimeoutDc = 300;
            schemes[9].idleTimeoutDc = 600;
            schemes[9].diskTimeoutDc = 600;
            schemes[9].hibernateTimeoutDc = 0;
            schemes[9].name = MainResources.PowerSchemeName;

            schemes[10].videoTimeoutAc = 60;
            schemes[10].idleTimeoutAc = 120;
            schemes[10].diskTimeoutAc = 300;
            schemes[10].hibernateTimeoutAc = 0;
            schemes[10].videoTimeoutDc = 300;
            schemes[10].idleTimeoutDc = 600;
            schemes[10].diskTimeoutDc = 600;
            schemes[10].hibernateTimeoutDc = 0;
            schemes[10].name = MainResources.PowerSchemeName;

            // Each struct is passed by value to the PowerSetting constructor. SchemeID is never
            // set above, so every preset carries the default value for that field.
            foreach (PROFILE_SCHEME profile in schemes)
            {
                PowerSetting setting = new PowerSetting(profile);
                presetPowerSettings.Add(setting);
            }

            // A default PROFILE_SCHEME, so currentSetting is not null before the first
            // CurrentScheme assignment.
            currentSetting = new PowerSetting(new PROFILE_SCHEME());


            // Get the Operating System information
            OperatingSystem osInfo = Environment.OSVersion;

            // Only major version 6 selects the Vista library. Any other major version, lower or
            // higher, takes the XP path.
            if ((osInfo.Version.Major == 6))
            {
                // we are running windows vista!
                osVersionVista = true;
            }
        }


        /// <summary>
        /// Forwards the GUID string unchanged to the native SetScheme, with no format check and no
        /// result.
        /// </summary>
        public static void SetActivePowerScheme(string guid)
        {
            if(IsVista())
            {
                OSPowerUtilsVista.SetScheme(guid);
            }
            else
            {
                OSPowerUtilsXP.SetScheme(guid);
            }
        }

        /// <summary>
        /// Forwards the GUID string unchanged to the native DeleteScheme; nothing is returned, so
        /// failures cannot be detected here.
        /// </summary>
        public static void DeleteScheme(string guid)
        {
            if(IsVista())
            {
                OSPowerUtilsVista.DeleteScheme(guid);
            }
            else
            {
                OSPowerUtilsXP.DeleteScheme(guid);
            }
        }

	    /// <summary>
	    /// Returns whatever the native side wrote into a buffer of capacity 128.
	    /// </summary>
	    public static string GetActiveSchemeID()
        {
            StringBuilder currentID = new StringBuilder(128);
            if (IsVista())
            {
                OSPowerUtilsVista.GetActiveSchemeID(currentID);
            }
            else
            {
                OSPowerUtilsXP.GetActiveSchemeID(currentID);
            }

            return currentID.ToString();
        }

        /// <summary>
        /// Uses the same major-version test as Load. The two must stay in step, or instance and
        /// static calls would reach different library builds.
        /// </summary>
        private static bool IsVista()
        {
            bool vistaOS = false;

            // Get the Operating System information
            OperatingSystem osInfo = Environment.OSVersion;

            if ((osInfo.Version.Major == 6))
            {
                // we are running windows vista!
                vistaOS = true;
            }

            return vistaOS;
        }

	    /// <summary>
	    /// Reads the full active-scheme settings but returns only the name.
	    /// </summary>
	    public static string GetActiveSchemeName()
        {
            // All three buffers get capacity 128. The timeouts start at zero and the native call
            // can overwrite them through ref.
            StringBuilder description = new StringBuilder(128);
            StringBuilder currentID = new StringBuilder(128);
            StringBuilder name = new StringBuilder(128);
            bool lockOnResume = false;
            uint idleTimeoutAc = 0;
            uint videoTimeoutAc = 0;
            uint diskTimeoutAc = 0;
            uint hibernateTimeoutAc = 0;
            uint idleTimeoutDc = 0;
            uint videoTimeoutDc = 0;
            uint diskTimeoutDc = 0;
            uint hibernateTimeoutDc = 0;

            // The bool result is not checked, so on failure the method returns whatever name
            // holds, which stays empty unless native code wrote to it.
            if (IsVista())
            {
                OSPowerUtilsVista.GetCurrentWindowsSettings(
                    description,
                    currentID,
                    lockOnResume,
                    name,
                    ref idleTimeoutAc,
                    ref videoTimeoutAc,
                    ref diskTimeoutAc,
                    ref hibernateTimeoutAc,
                    ref idleTimeoutDc,
                    ref videoTimeoutDc,
                    ref diskTimeoutDc,
                    ref hibernateTimeoutDc
                   );
            }
            else
            {
                OSPowerUtilsXP.GetCurrentWindowsSettings(
                    description,
                    currentID,
                    lockOnResume,
                    name,
                    ref idleTimeoutAc,
                    ref videoTimeoutAc,
                    ref diskTimeoutAc,
                    ref hibernateTimeoutAc,
                    ref idleTimeoutDc,
                    ref videoTimeoutDc,
                    ref diskTimeoutDc,
                    ref hibernateTimeoutDc
                   );
            }

            // Description, GUID and all eight timeouts are discarded.
            return name.ToString();
        }
    }
}
