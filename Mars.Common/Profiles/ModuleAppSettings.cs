namespace Mars.Common.Profiles
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    /// <summary>
    /// Groups of a profile's settings.
    /// </summary>
    public enum SettingsType
    {
        CropSettings,
        ColorSettings,
        WindowLocationSettings,
        FormatSettings,
        FileSettings,
        CameraSettings,
        GeneralSettings
    }

    /// <summary>
    /// A module's settings as the profile store sees them.
    /// </summary>
    public abstract class ModuleAppSettings
    {
        private readonly Dictionary<string, SettingsType> configSettings = new Dictionary<string, SettingsType>();

        public abstract string ModuleId { get; }

        public abstract ApplicationSettingsBase ModuleSettings { get; }

        public abstract Action<string> ProfileChangedCallback { get; }

        public abstract Action<string> ProfileUpdatedCallback { get; }

        public abstract Action ProfileSavingCallback { get; }

        public abstract Action LatestProfileModifiedCallback { get; }

        /// <summary>
        /// The settings a profile keeps, by name, with their group.
        /// </summary>
        public IDictionary<string, SettingsType> ConfigSettings
        {
            get { return this.configSettings; }
        }

        protected void AddConfigSettings(string[] names, SettingsType type)
        {
            Array.ForEach(names, name => this.configSettings[name] = type);
        }
    }
}
