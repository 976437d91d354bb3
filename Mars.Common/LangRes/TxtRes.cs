/*
 * Serves localized text from the embedded resource Mars.Common.LangRes.TxtRes through static
 * properties. Each property looks its key up again on every read, using the calling thread's
 * current UI culture, so the same property can return other text after that culture changes.
 */
namespace Mars.Common.LangRes
{
    using System.Resources;

    /// <summary>
    /// Strings of TxtRes.resx.
    /// </summary>
    public static class TxtRes
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // Built on first access and reused after that. The base name must match the
                // embedded resource's full name, or every lookup fails.
                return resourceManager
                       ?? (resourceManager = new ResourceManager("Mars.Common.LangRes.TxtRes", typeof(TxtRes).Assembly));
            }
        }

        public static string DemoMode
        {
            get { return ResourceManager.GetString("DemoMode"); }
        }

        /// <summary>
        /// {0} is the product name.
        /// </summary>
        public static string DemoText
        {
            get { return ResourceManager.GetString("DemoText"); }
        }

        /// <summary>
        /// These internal strings are read by the update check in this assembly; the test assembly
        /// can see them too.
        /// </summary>
        internal static string UpdateAvailable
        {
            get { return ResourceManager.GetString("UpdateAvailable"); }
        }

        internal static string UpToDate
        {
            get { return ResourceManager.GetString("UpToDate"); }
        }

        internal static string UpdateFailed
        {
            get { return ResourceManager.GetString("UpdateFailed"); }
        }

        internal static string UpdateUrlNotSet
        {
            get { return ResourceManager.GetString("UpdateUrlNotSet"); }
        }
    }
}
