/*
 * Lists the interface languages the user can choose: English first, then each culture whose name
 * matches a subfolder of the program folder that holds satellite resource assemblies. Items come
 * back as objects for a list control. Language compares by culture name, so the selected item
 * matches a list entry.
 */
namespace Mars.Common.Tools
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public static class Languages
    {
        private static readonly Language English = new Language(CultureInfo.GetCultureInfo("en"));

        /// <summary>
        /// English and each culture with a satellite-resources folder beside the program.
        /// </summary>
        public static object[] GetList()
        {
            // Folder names that are not cultures are dropped through TryGetCulture, and an en
            // folder is skipped because English already leads the list.
            var shipped = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory)
                .Where(dir => Directory.GetFiles(dir, "*.resources.dll").Any())
                .Select(dir => TryGetCulture(Path.GetFileName(dir)))
                .Where(culture => culture != null && culture.Name != English.Id)
                .Select(culture => new Language(culture));

            return new[] { English }.Concat(shipped).Cast<object>().ToArray();
        }

        /// <summary>
        /// The item matching the current UI culture (set by the start), English otherwise.
        /// </summary>
        public static Language SelectedLanguage
        {
            get
            {
                var culture = Thread.CurrentThread.CurrentUICulture;
                // Matches the full culture name or its two-letter language, so de-AT selects a
                // shipped de entry; every read rescans the folders.
                return GetList().Cast<Language>()
                           .FirstOrDefault(x => x.Id == culture.Name || x.Id == culture.TwoLetterISOLanguageName)
                       ?? English;
            }
        }

        private static CultureInfo TryGetCulture(string name)
        {
            try
            {
                // An unknown name throws CultureNotFoundException, which derives from
                // ArgumentException.
                return CultureInfo.GetCultureInfo(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public class Language
        {
            private readonly CultureInfo culture;

            public Language(CultureInfo culture)
            {
                this.culture = culture;
            }

            public string Id
            {
                get { return this.culture.Name; }
            }

            public override string ToString()
            {
                // NativeName shows each language in its own words, for example Deutsch for de.
                return this.culture.NativeName;
            }

            public override bool Equals(object obj)
            {
                var other = obj as Language;
                return other != null && other.Id == this.Id;
            }

            public override int GetHashCode()
            {
                return this.Id.GetHashCode();
            }
        }
    }
}
