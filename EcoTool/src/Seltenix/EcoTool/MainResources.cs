/*
 * Exposes the application's localized UI strings as static read-only properties, each of which
 * looks up one named entry in an embedded resource table. A single ResourceManager is built on
 * first use and cached in a static field. Every property getter routes through it and passes the
 * shared Culture value, so all lookups follow one culture setting. Setting Culture before reading
 * a property changes which localized table answers, while leaving it null lets the ResourceManager
 * use the current thread's UI culture. No string is cached here, so each read does a fresh lookup.
 */
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

using Seltenix.StarGate.SDK;
using Seltenix.StarGate.StarGatePrivate;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// All members are static and no instance state exists; the debugger attribute makes stepping
    /// skip over these accessors.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MainResources {
        
        /// <summary>
        /// Cached manager; null until ResourceManager is first read, then reused by every lookup in
        /// the class.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call; it stays null unless Culture is set, and a null
        /// culture makes the ResourceManager resolve against the calling thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Every member is static, so nothing needs an instance; the constructor only permits
        /// internal construction, hence the suppressed uncalled-code warning.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainResources() {
        }
        
        /// <summary>
        /// Hidden from ordinary IntelliSense listings; callers normally go through the typed string
        /// properties rather than this manager.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // On the first read the manager is built, and later reads return that same
                // instance. With no lock, two threads reading at once may each build one, but both
                // instances read the same embedded resources.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest name of the embedded resource in this
                    // assembly. If it does not, the failure shows up as
                    // MissingManifestResourceException at the first GetString, not here, because
                    // the constructor does not open the resources.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Seltenix.EcoTool.MainResources", typeof(MainResources).Assembly);
                    // Assigned through a local, so the field only ever holds a fully constructed
                    // manager.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Set this before reading strings to force one language. For example, a fr-FR CultureInfo
        /// makes later getters return the French entries where they exist and fall back to the
        /// neutral resources for keys that have no French entry.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns the explicitly set culture, or null when none was set; this is not
                // necessarily the culture that lookups end up using.
                return resourceCulture;
            }
            set {
                // Takes effect on the next property read; strings already handed out keep their
                // old text.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each getter passes a literal key, and that key, not the property name, must match the
        /// resource entry. Renaming the property leaves lookups working, but editing the string
        /// breaks them, and a key absent from every culture makes GetString return null.
        /// </summary>
        internal static string AboutButtonText {
            get {
                // With a null culture argument, the UI culture is read at the moment of this call,
                // so a thread that changes its UI culture gets different text on its next read.
                return ResourceManager.GetString("AboutButtonText", resourceCulture);
            }
        }
        
        internal static string AboutInfoText {
            get {
                return ResourceManager.GetString("AboutInfoText", resourceCulture);
            }
        }
        
        internal static string AboutTitleText {
            get {
                return ResourceManager.GetString("AboutTitleText", resourceCulture);
            }
        }
        
        internal static string ActivateAccount {
            get {
                return ResourceManager.GetString("ActivateAccount", resourceCulture);
            }
        }
        
        internal static string ActivateRegistrationCancel {
            get {
                return ResourceManager.GetString("ActivateRegistrationCancel", resourceCulture);
            }
        }

        internal static string ActivateRegistrationRegister {
            get {
                return ResourceManager.GetString("ActivateRegistrationRegister", resourceCulture);
            }
        }
        
        internal static string AnnualSavings {
            get {
                return ResourceManager.GetString("AnnualSavings", resourceCulture);
            }
        }
        
        internal static string ApplicationErrorMessageBox {
            get {
                return ResourceManager.GetString("ApplicationErrorMessageBox", resourceCulture);
            }
        }
        
        internal static string CalculateYourCompanysPotentialSavings {
            get {
                return ResourceManager.GetString("CalculateYourCompanysPotentialSavings", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled exactly as it appears in the resource table; changing its spelling
        /// here alone would make the lookup return null.
        /// </summary>
        internal static string CalculateYoursCompanysCarbonEmmisions {
            get {
                return ResourceManager.GetString("CalculateYoursCompanysCarbonEmmisions", resourceCulture);
            }
        }
        
        internal static string CostTotalText {
            get {
                return ResourceManager.GetString("CostTotalText", resourceCulture);
            }
        }
        
        internal static string CostTotalValueMoney {
            get {
                return ResourceManager.GetString("CostTotalValueMoney", resourceCulture);
            }
        }
        
        internal static string CostTotalValueMoneyLabel {
            get {
                return ResourceManager.GetString("CostTotalValueMoneyLabel", resourceCulture);
            }
        }
        
        internal static string CostTotalValuePower {
            get {
                return ResourceManager.GetString("CostTotalValuePower", resourceCulture);
            }
        }
        
        internal static string CostTotalValuePowerLabel {
            get {
                return ResourceManager.GetString("CostTotalValuePowerLabel", resourceCulture);
            }
        }
        
        internal static string CPUSleepsAfter {
            get {
                return ResourceManager.GetString("CPUSleepsAfter", resourceCulture);
            }
        }
        
        internal static string CPUSleepsMinutesText {
            get {
                return ResourceManager.GetString("CPUSleepsMinutesText", resourceCulture);
            }
        }
        
        internal static string CPUSleepsTipText {
            get {
                return ResourceManager.GetString("CPUSleepsTipText", resourceCulture);
            }
        }
        
        internal static string CustomizeEnergy {
            get {
                return ResourceManager.GetString("CustomizeEnergy", resourceCulture);
            }
        }
        
        internal static string DetailCannotAccessReport {
            get {
                return ResourceManager.GetString("DetailCannotAccessReport", resourceCulture);
            }
        }
        
        internal static string DisabledTrackbarFromEnterprise {
            get {
                return ResourceManager.GetString("DisabledTrackbarFromEnterprise", resourceCulture);
            }
        }
        
        internal static string DisplayEnergyCost {
            get {
                return ResourceManager.GetString("DisplayEnergyCost", resourceCulture);
            }
        }
        
        internal static string DisplaySleepsMinutesText {
            get {
                return ResourceManager.GetString("DisplaySleepsMinutesText", resourceCulture);
            }
        }
        
        internal static string DisplaySleepsTipText {
            get {
                return ResourceManager.GetString("DisplaySleepsTipText", resourceCulture);
            }
        }
        
        internal static string DisplaysSleepAfter {
            get {
                return ResourceManager.GetString("DisplaysSleepAfter", resourceCulture);
            }
        }
        
        internal static string DownloadPopupLaterButton {
            get {
                return ResourceManager.GetString("DownloadPopupLaterButton", resourceCulture);
            }
        }
        
        internal static string DownloadPopupUpgradeAvailable {
            get {
                return ResourceManager.GetString("DownloadPopupUpgradeAvailable", resourceCulture);
            }
        }
        
        internal static string DownloadPopupUpgradeButton {
            get {
                return ResourceManager.GetString("DownloadPopupUpgradeButton", resourceCulture);
            }
        }
        
        internal static string DownloadPopupUpgradeNowQuestion {
            get {
                return ResourceManager.GetString("DownloadPopupUpgradeNowQuestion", resourceCulture);
            }
        }
        
        internal static string GlobalSchemeName {
            get {
                return ResourceManager.GetString("GlobalSchemeName", resourceCulture);
            }
        }
        
        internal static string GrayOverlayComputerIsUsed {
            get {
                return ResourceManager.GetString("GrayOverlayComputerIsUsed", resourceCulture);
            }
        }
        
        internal static string GrayOverlayDaysPerWeek {
            get {
                return ResourceManager.GetString("GrayOverlayDaysPerWeek", resourceCulture);
            }
        }
        
        internal static string GrayOverlayEnergyCost {
            get {
                return ResourceManager.GetString("GrayOverlayEnergyCost", resourceCulture);
            }
        }
        
        internal static string GrayOverlayHoursPerDay {
            get {
                return ResourceManager.GetString("GrayOverlayHoursPerDay", resourceCulture);
            }
        }
        
        internal static string GrayOverlayPerkWh {
            get {
                return ResourceManager.GetString("GrayOverlayPerkWh", resourceCulture);
            }
        }
        
        internal static string GrayOverlayPSUToolTip {
            get {
                return ResourceManager.GetString("GrayOverlayPSUToolTip", resourceCulture);
            }
        }
        
        internal static string HardDrives {
            get {
                return ResourceManager.GetString("HardDrives", resourceCulture);
            }
        }
        
        internal static string HardDriveSpindownMinutesText {
            get {
                return ResourceManager.GetString("HardDriveSpindownMinutesText", resourceCulture);
            }
        }
        
        internal static string HardDriveSpindownTipText {
            get {
                return ResourceManager.GetString("HardDriveSpindownTipText", resourceCulture);
            }
        }
        
        internal static string HeaderCannotAccessReport {
            get {
                return ResourceManager.GetString("HeaderCannotAccessReport", resourceCulture);
            }
        }
        
        internal static string HeaderTextInCostAndSaving {
            get {
                return ResourceManager.GetString("HeaderTextInCostAndSaving", resourceCulture);
            }
        }
        
        internal static string HeaderTextSavings {
            get {
                return ResourceManager.GetString("HeaderTextSavings", resourceCulture);
            }
        }
        
        internal static string HelpButtonText {
            get {
                return ResourceManager.GetString("HelpButtonText", resourceCulture);
            }
        }
        
        internal static string HowCanIDoMore {
            get {
                return ResourceManager.GetString("HowCanIDoMore", resourceCulture);
            }
        }
        
        internal static string HowDoICompareSavings {
            get {
                return ResourceManager.GetString("HowDoICompareSavings", resourceCulture);
            }
        }
        
        internal static string IdleConsumptionLabel {
            get {
                return ResourceManager.GetString("IdleConsumptionLabel", resourceCulture);
            }
        }
        
        internal static string ImportantInformationText {
            get {
                return ResourceManager.GetString("ImportantInformationText", resourceCulture);
            }
        }
        
        internal static string ImportantInformationTitle {
            get {
                return ResourceManager.GetString("ImportantInformationTitle", resourceCulture);
            }
        }
        
        internal static string InfoCarText {
            get {
                return ResourceManager.GetString("InfoCarText", resourceCulture);
            }
        }
        
        internal static string InfoCarTitle {
            get {
                return ResourceManager.GetString("InfoCarTitle", resourceCulture);
            }
        }
        
        internal static string InfoCO2InfoText {
            get {
                return ResourceManager.GetString("InfoCO2InfoText", resourceCulture);
            }
        }
        
        internal static string InfoCO2InfoTitle {
            get {
                return ResourceManager.GetString("InfoCO2InfoTitle", resourceCulture);
            }
        }
        
        internal static string InfoCO2Text {
            get {
                return ResourceManager.GetString("InfoCO2Text", resourceCulture);
            }
        }
        
        internal static string InfoCO2Title {
            get {
                return ResourceManager.GetString("InfoCO2Title", resourceCulture);
            }
        }
        
        internal static string InfoEnergyInfoText {
            get {
                return ResourceManager.GetString("InfoEnergyInfoText", resourceCulture);
            }
        }
        
        internal static string InfoEnergyInfoTitle {
            get {
                return ResourceManager.GetString("InfoEnergyInfoTitle", resourceCulture);
            }
        }
        
        internal static string InfoMoneyInfoText {
            get {
                return ResourceManager.GetString("InfoMoneyInfoText", resourceCulture);
            }
        }
        
        internal static string InfoMoneyInfoTitle {
            get {
                return ResourceManager.GetString("InfoMoneyInfoTitle", resourceCulture);
            }
        }
        
        internal static string InfoOilText {
            get {
                return ResourceManager.GetString("InfoOilText", resourceCulture);
            }
        }
        
        internal static string InfoOilTitle {
            get {
                return ResourceManager.GetString("InfoOilTitle", resourceCulture);
            }
        }
        
        internal static string MetricCarbonReduceEnterprise {
            get {
                return ResourceManager.GetString("MetricCarbonReduceEnterprise", resourceCulture);
            }
        }
        
        internal static string MetricCO2Postfix {
            get {
                return ResourceManager.GetString("MetricCO2Postfix", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookups are case-sensitive unless the manager's IgnoreCase is turned on, so the
        /// lower-case letter inside this key must be kept as is.
        /// </summary>
        internal static string MetrickWhPostfix {
            get {
                return ResourceManager.GetString("MetrickWhPostfix", resourceCulture);
            }
        }

        internal static string MetricMoneyPostfix {
            get {
                return ResourceManager.GetString("MetricMoneyPostfix", resourceCulture);
            }
        }
        
        internal static string MetricOfCarsDriven {
            get {
                return ResourceManager.GetString("MetricOfCarsDriven", resourceCulture);
            }
        }
        
        internal static string MetricOfOil {
            get {
                return ResourceManager.GetString("MetricOfOil", resourceCulture);
            }
        }
        
        internal static string MetricOfPower {
            get {
                return ResourceManager.GetString("MetricOfPower", resourceCulture);
            }
        }
        
        internal static string MetricOfPropaneCylinders {
            get {
                return ResourceManager.GetString("MetricOfPropaneCylinders", resourceCulture);
            }
        }
        
        internal static string MetricOfSeedlings {
            get {
                return ResourceManager.GetString("MetricOfSeedlings", resourceCulture);
            }
        }
        
        internal static string MetricOfTrees {
            get {
                return ResourceManager.GetString("MetricOfTrees", resourceCulture);
            }
        }
        
        internal static string MonitorTitle {
            get {
                return ResourceManager.GetString("MonitorTitle", resourceCulture);
            }
        }
        
        internal static string MoreSettingsAssumptions {
            get {
                return ResourceManager.GetString("MoreSettingsAssumptions", resourceCulture);
            }
        }
        
        internal static string PatchInfoProductname {
            get {
                return ResourceManager.GetString("PatchInfoProductname", resourceCulture);
            }
        }

        internal static string PowerSchemeName {
            get {
                return ResourceManager.GetString("PowerSchemeName", resourceCulture);
            }
        }
        
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName", resourceCulture);
            }
        }
        
        internal static string RealCostString {
            get {
                return ResourceManager.GetString("RealCostString", resourceCulture);
            }
        }
        
        internal static string RefreshBtnReportPage {
            get {
                return ResourceManager.GetString("RefreshBtnReportPage", resourceCulture);
            }
        }
        
        internal static string RegistrationConfirmationPasswordMismatch {
            get {
                return ResourceManager.GetString("RegistrationConfirmationPasswordMismatch", resourceCulture);
            }
        }
        
        internal static string RegistrationFillinUserandPassword {
            get {
                return ResourceManager.GetString("RegistrationFillinUserandPassword", resourceCulture);
            }
        }
        
        internal static string RegistrationPleaseConfirmPassword {
            get {
                return ResourceManager.GetString("RegistrationPleaseConfirmPassword", resourceCulture);
            }
        }
        
        internal static string RegistrationPleaseWait {
            get {
                return ResourceManager.GetString("RegistrationPleaseWait", resourceCulture);
            }
        }
        
        internal static string ReportCheckWebServer {
            get {
                return ResourceManager.GetString("ReportCheckWebServer", resourceCulture);
            }
        }
        
        internal static string SaveMoneyEnterprise {
            get {
                return ResourceManager.GetString("SaveMoneyEnterprise", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the other keys, this spelling must match the resource entry character for
        /// character, and the same holds for ShareThisToolWithFrends below.
        /// </summary>
        internal static string SchemeCreateWaring {
            get {
                return ResourceManager.GetString("SchemeCreateWaring", resourceCulture);
            }
        }
        
        internal static string SchemeRegistryNoPermission {
            get {
                return ResourceManager.GetString("SchemeRegistryNoPermission", resourceCulture);
            }
        }
        
        internal static string ShareThisToolWithFrends {
            get {
                return ResourceManager.GetString("ShareThisToolWithFrends", resourceCulture);
            }
        }
        
        internal static string SurveyorBasicInUse {
            get {
                return ResourceManager.GetString("SurveyorBasicInUse", resourceCulture);
            }
        }
        
        internal static string TellYourITDepartmentAboutThisTool {
            get {
                return ResourceManager.GetString("TellYourITDepartmentAboutThisTool", resourceCulture);
            }
        }
        
        internal static string TipTextPowerConsumptionEstimatedCPU {
            get {
                return ResourceManager.GetString("TipTextPowerConsumptionEstimatedCPU", resourceCulture);
            }
        }
        
        internal static string TipTextPowerConsumptionEstimatedMonitor {
            get {
                return ResourceManager.GetString("TipTextPowerConsumptionEstimatedMonitor", resourceCulture);
            }
        }
        
        internal static string SeltenixHTTPMain {
            get {
                return ResourceManager.GetString("SeltenixHTTPMain", resourceCulture);
            }
        }
        
        internal static string WhatIfMyWhole {
            get {
                return ResourceManager.GetString("WhatIfMyWhole", resourceCulture);
            }
        }
        
        internal static string YouComputerWillSave {
            get {
                return ResourceManager.GetString("YouComputerWillSave", resourceCulture);
            }
        }
    }
}
