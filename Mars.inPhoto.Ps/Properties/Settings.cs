/*
 * Holds the module's user-scoped settings, all stored through PsSettingsProvider under the module
 * id "Ps". There are fourteen camera-parameter values: thirteen strings defaulting to empty, and
 * CPZoom, an int defaulting to 0. ControlRecPause is a bool defaulting to true. One synchronized
 * instance is shared through Default, which PSModuleAppSettings also hands to the profile store as
 * the module's settings.
 */
using System.Configuration;

namespace Mars.inPhoto.Ps.Properties
{
    internal sealed class Settings : ApplicationSettingsBase {

        /// <summary>
        /// Synchronized wraps the instance so its members can be used from several threads; this
        /// one wrapped object is created once and returned by Default every time.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Each indexer key must equal its property's name, since ApplicationSettingsBase finds
        /// settings by property name; a mismatch throws at access.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPISOSpeed {
            // The cast holds because the stored value has the property's type, string here.
            get { return (string)this["CPISOSpeed"]; }
            // Setting changes only the in-memory value; it is written out when Save is called on
            // the settings object.
            set { this["CPISOSpeed"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPFocusingZone {
            get { return (string)this["CPFocusingZone"]; }
            set { this["CPFocusingZone"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPExpComp {
            get { return (string)this["CPExpComp"]; }
            set { this["CPExpComp"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPFlashComp {
            get { return (string)this["CPFlashComp"]; }
            set { this["CPFlashComp"] = value; }
        }

        /// <summary>
        /// The default text "0" is converted to the property's int type, so the getter's cast to
        /// int holds even before anything is saved.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("0")]
        public int CPZoom {
            get { return (int)this["CPZoom"]; }
            set { this["CPZoom"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPMeteringType {
            get { return (string)this["CPMeteringType"]; }
            set { this["CPMeteringType"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPResolution {
            get { return (string)this["CPResolution"]; }
            set { this["CPResolution"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPImageQuality {
            get { return (string)this["CPImageQuality"]; }
            set { this["CPImageQuality"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPWhiteBalance {
            get { return (string)this["CPWhiteBalance"]; }
            set { this["CPWhiteBalance"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPFlashMode {
            get { return (string)this["CPFlashMode"]; }
            set { this["CPFlashMode"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPAV {
            get { return (string)this["CPAV"]; }
            set { this["CPAV"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPTV {
            get { return (string)this["CPTV"]; }
            set { this["CPTV"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPRedEyeCorr {
            get { return (string)this["CPRedEyeCorr"]; }
            set { this["CPRedEyeCorr"] = value; }
        }

        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("")]
        public string CPFlashPower {
            get { return (string)this["CPFlashPower"]; }
            set { this["CPFlashPower"] = value; }
        }

        /// <summary>
        /// Left out of the camera settings list in PSModuleAppSettings, unlike every other setting
        /// here.
        /// </summary>
        [UserScopedSetting]
        [SettingsProvider(typeof(PsSettingsProvider))]
        [DefaultSettingValue("True")]
        public bool ControlRecPause {
            get { return (bool)this["ControlRecPause"]; }
            set { this["ControlRecPause"] = value; }
        }
    }
}
