/*
 * Saves and restores named profiles, one XML file each in a Profiles folder under the data folder.
 * A module joins only after Register. Save first calls every ProfileSavingCallback, then writes
 * each config setting through its property type's invariant converter, grouped by SettingsType,
 * then calls ProfileUpdatedCallback. Load sets stored values while the shared loading flag is
 * raised, so the handlers added in Register do not report them as user edits. It then calls
 * ProfileChangedCallback.
 */
namespace Mars.Common.Profiles
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Named profiles: one XML file each, holding every registered module's config settings
    /// grouped by SettingsType.
    /// </summary>
    public static class ProfileStore
    {
        private static readonly List<ModuleAppSettings> Modules = new List<ModuleAppSettings>();
        /// <summary>
        /// True only while Load assigns values; the PropertyChanged handlers added in Register read
        /// it.
        /// </summary>
        private static bool loading;

        private static string Folder
        {
            get { return Path.Combine(AppInfo.DataFolder, "Profiles"); }
        }

        public static string[] Names
        {
            get
            {
                // Profile names are the file names without .xml, sorted; a missing folder gives an
                // empty array, not an exception.
                return Directory.Exists(Folder)
                    ? Directory.GetFiles(Folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x).ToArray()
                    : new string[0];
            }
        }

        /// <summary>
        /// A change of a config setting outside Load calls the module's LatestProfileModifiedCallback.
        /// </summary>
        public static void Register(ModuleAppSettings module)
        {
            Modules.Add(module);
            module.ModuleSettings.PropertyChanged += (s, e) =>
                {
                    // Changes to settings outside ConfigSettings never mark the latest profile
                    // modified.
                    if (!loading && module.ConfigSettings.ContainsKey(e.PropertyName))
                    {
                        module.LatestProfileModifiedCallback();
                    }
                };
        }

        public static void Save(string name)
        {
            // Called before any value is read, so whatever a module sets in this callback is what
            // gets written.
            Modules.ForEach(x => x.ProfileSavingCallback());

            // Flattens every module's config settings and groups them by SettingsType; each
            // setting element carries its module id, so two modules may use the same setting name.
            var groups = Modules
                .SelectMany(m => m.ConfigSettings.Select(c => new { Module = m, Name = c.Key, Type = c.Value }))
                .GroupBy(x => x.Type)
                .Select(g => new XElement(
                    "group",
                    new XAttribute("type", g.Key),
                    g.Select(x => new XElement(
                        "setting",
                        new XAttribute("module", x.Module.ModuleId),
                        new XAttribute("name", x.Name),
                        Converter(x.Module, x.Name).ConvertToInvariantString(x.Module.ModuleSettings[x.Name])))));

            // Creates the folder when it is missing; a profile of the same name is overwritten.
            Directory.CreateDirectory(Folder);
            new XElement("profile", groups).Save(FileOf(name));

            Modules.ForEach(x => x.ProfileUpdatedCallback(name));
        }

        /// <summary>
        /// Sets and saves the profile's settings, then calls each module's ProfileChangedCallback.
        /// </summary>
        public static void Load(string name)
        {
            // Descendants finds settings inside any group, so groups play no part in loading; a
            // missing file throws here, before any value changes.
            var settings = XElement.Load(FileOf(name)).Descendants("setting").ToList();
            loading = true;
            try
            {
                foreach (var module in Modules)
                {
                    // Stored entries for unregistered modules, or for names no longer in
                    // ConfigSettings, are ignored.
                    var own = settings.Where(x => (string)x.Attribute("module") == module.ModuleId
                                                  && module.ConfigSettings.ContainsKey((string)x.Attribute("name"))).ToList();
                    foreach (var setting in own)
                    {
                        var settingName = (string)setting.Attribute("name");
                        // A conversion failure throws out of Load; values already set on earlier
                        // settings stay set.
                        module.ModuleSettings[settingName] = Converter(module, settingName).ConvertFromInvariantString(setting.Value);
                    }

                    // A module with no stored settings is not saved.
                    if (own.Count > 0)
                    {
                        module.ModuleSettings.Save();
                    }
                }
            }
            finally
            {
                // Cleared in finally, so that after a failed load, later user edits are still
                // reported.
                loading = false;
            }

            // Reached only when every stored value loaded without an exception.
            Modules.ForEach(x => x.ProfileChangedCallback(name));
        }

        public static void Delete(string name)
        {
            File.Delete(FileOf(name));
        }

        private static string FileOf(string name)
        {
            return Path.Combine(Folder, name + ".xml");
        }

        private static TypeConverter Converter(ModuleAppSettings module, string settingName)
        {
            // Uses the converter of the declared type; for UpdatePeriod, for example, the text
            // Weekly converts to and from the enum value.
            return TypeDescriptor.GetConverter(module.ModuleSettings.Properties[settingName].PropertyType);
        }
    }
}
