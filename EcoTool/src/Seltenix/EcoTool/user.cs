/*
 * Holds the program's stored settings through ApplicationSettingsBase. User-scoped values can be
 * read and written, while application-scoped values only have getters. Each property reads or
 * writes the base class indexer under its own name. The constructor reads and writes back every
 * user-scoped value once, so later saves write real values.
 */
using System;
using System.Configuration;

namespace Seltenix.EcoTool
{
    /// <summary>
    /// The program's settings: the user's choices and usage profile (user scope),
    /// the server and web addresses and the program's own power scheme (application scope).
    /// </summary>
    internal sealed class user : ApplicationSettingsBase
    {
        /// <summary>
        /// Reading a property through the indexer makes the settings provider load its value or its
        /// default. Writing that value back marks it as set, so a later Save writes it out.
        /// </summary>
        public user()
        {
            // Mono saves the user settings it has not read as empty values: read and set each once
            foreach (SettingsProperty property in Properties)
            {
                // Application-scoped properties are skipped, so they keep whatever the
                // configuration or their default gives them.
                if (property.Attributes[typeof(UserScopedSettingAttribute)] != null)
                    this[property.Name] = this[property.Name];
            }
        }

        /// <summary>
        /// The string default is converted to the property's declared type, here DateTime, which
        /// gives DateTime.MinValue.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0001-01-01T00:00:00")]
        public DateTime FirstRunDateTime
        {
            // The indexer returns object. A stored value of another type makes this cast throw
            // InvalidCastException.
            get { return (DateTime)this["FirstRunDateTime"]; }
            set { this["FirstRunDateTime"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("8")]
        public double Hours
        {
            get { return (double)this["Hours"]; }
            set { this["Hours"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("5")]
        public double Days
        {
            get { return (double)this["Days"]; }
            set { this["Days"] = value; }
        }

        /// <summary>
        /// The default "0.1" becomes the double 0.1. Nothing here limits the range of this value or
        /// any other numeric setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.1")]
        public double PowerCost
        {
            get { return (double)this["PowerCost"]; }
            set { this["PowerCost"] = value; }
        }

        /// <summary>
        /// The value is an sbyte, so only -128 to 127 fit. The default is 5.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public sbyte SavingSetting
        {
            get { return (sbyte)this["SavingSetting"]; }
            set { this["SavingSetting"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public int NumberPCs
        {
            get { return (int)this["NumberPCs"]; }
            set { this["NumberPCs"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PSU80Plus
        {
            get { return (bool)this["PSU80Plus"]; }
            set { this["PSU80Plus"] = value; }
        }

        /// <summary>
        /// The default is the literal string "none", not null, so callers must compare against that
        /// text.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("none")]
        public string Previous_PowerScheme_GUID
        {
            get { return (string)this["Previous_PowerScheme_GUID"]; }
            set { this["Previous_PowerScheme_GUID"] = value; }
        }

        /// <summary>
        /// This setting has a getter only, because ApplicationSettingsBase does not save
        /// application-scoped values. The value comes from the configuration file or this default.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://surveyor.example")]
        public string ServerURL
        {
            get { return (string)this["ServerURL"]; }
        }

        /// <summary>
        /// The GUID is kept as plain text and is not parsed here.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("5e6a8d52-3b1f-4c8e-9a27-6f0d4b1c2e93")]
        public string Powersettings_ApplyPowerScheme_GUID
        {
            get { return (string)this["Powersettings_ApplyPowerScheme_GUID"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("https://www.seltenix.example/powermanager/domore")]
        public string HowCanIDoMore
        {
            get { return (string)this["HowCanIDoMore"]; }
        }

        [ApplicationScopedSetting, DefaultSettingValue("https://www.seltenix.example/powermanager/enterprise")]
        public string EnterprisePartnership
        {
            get { return (string)this["EnterprisePartnership"]; }
        }
    }
}
