/*
 * Holds the Common module's user settings for the update check, stored by CommonSettingsProvider
 * in Common.settings.xml in the data folder. Default is one synchronized instance that all callers
 * share.
 */
namespace Mars.Common.Properties
{
    using System;
    using System.Configuration;
    using Mars.Common.Profiles;
    using Mars.Common.Updates;

    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the settings so that access to them is serialized.
        /// </summary>
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// With the Weekly default, the automatic check runs at most once every seven days.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(CommonSettingsProvider))]
        [DefaultSettingValue("Weekly")]
        public UpdatePeriod UpdatePeriod
        {
            get { return (UpdatePeriod)this["UpdatePeriod"]; }
            set { this["UpdatePeriod"] = value; }
        }

        /// <summary>
        /// Where the latest version string is read; empty: no check.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(CommonSettingsProvider))]
        [DefaultSettingValue("")]
        public string UpdateUrl
        {
            get { return (string)this["UpdateUrl"]; }
            set { this["UpdateUrl"] = value; }
        }

        /// <summary>
        /// The default 0001-01-01 is DateTime.MinValue, so the first automatic check is due under
        /// every period except Never.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(CommonSettingsProvider))]
        [DefaultSettingValue("0001-01-01")]
        public DateTime LastUpdateCheck
        {
            get { return (DateTime)this["LastUpdateCheck"]; }
            set { this["LastUpdateCheck"] = value; }
        }
    }

    /// <summary>
    /// Gives the SettingsProvider attribute a parameterless type and fixes the module id to Common.
    /// </summary>
    internal class CommonSettingsProvider : CoreSettingsProvider
    {
        public CommonSettingsProvider() : base("Common")
        {
        }
    }
}
