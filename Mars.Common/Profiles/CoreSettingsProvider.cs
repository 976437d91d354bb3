namespace Mars.Common.Profiles
{
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Keeps a module's user settings in one XML file per module under AppInfo.DataFolder.
    /// </summary>
    public class CoreSettingsProvider : SettingsProvider
    {
        private static readonly object SyncRoot = new object();
        private readonly string moduleId;

        public CoreSettingsProvider(string moduleId)
        {
            this.moduleId = moduleId;
        }

        public override string ApplicationName { get; set; }

        public string FileName
        {
            get { return Path.Combine(AppInfo.DataFolder, this.moduleId + ".settings.xml"); }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // ApplicationSettingsBase passes no name.
            base.Initialize(string.IsNullOrEmpty(name) ? this.moduleId : name, config);
        }

        /// <summary>
        /// Values missing from the file keep their DefaultSettingValue.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var stored = this.Read().Elements("setting").ToDictionary(x => (string)x.Attribute("name"), x => x.Value);
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                string text;
                if (stored.TryGetValue(property.Name, out text))
                {
                    value.SerializedValue = text;
                }

                values.Add(value);
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            lock (SyncRoot)
            {
                var root = this.Read();
                foreach (SettingsPropertyValue value in collection)
                {
                    // Mono serializes a setting never read as an empty string, and marks a defaulted
                    // one read (not a primitive) dirty with no serialized value: only changed values
                    // are written, the file keeps the others.
                    if (!value.IsDirty || value.UsingDefaultValue)
                    {
                        continue;
                    }

                    root.Elements("setting").Where(x => (string)x.Attribute("name") == value.Name).Remove();
                    root.Add(new XElement("setting", new XAttribute("name", value.Name), value.SerializedValue as string));
                }

                root.Save(this.FileName);
            }
        }

        private XElement Read()
        {
            lock (SyncRoot)
            {
                return File.Exists(this.FileName) ? XElement.Load(this.FileName) : new XElement("settings");
            }
        }
    }
}
