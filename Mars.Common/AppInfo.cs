/*
 * Derives per-product names and places from the entry assembly's product name: a data folder under
 * the user's application data and a registry key under the current user, both nested under Mars
 * and created when missing. It also reads a capture flag from the application settings.
 */
namespace Mars.Common
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;

    public static class AppInfo
    {
        /// <summary>
        /// The entry assembly's product; Mars.Common's own where there is none (a test host).
        /// </summary>
        public static string ProductName
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;
                var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
                return product != null ? product.Product : assembly.GetName().Name;
            }
        }

        public static bool IsCapture
        {
            get
            {
                bool value;
                // A missing or unparsable IsCapture value reads as false.
                return bool.TryParse(ConfigurationManager.AppSettings["IsCapture"], out value) && value;
            }
        }

        /// <summary>
        /// The product's folder under the user's application data, created when missing.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mars", ProductName);
                // CreateDirectory does nothing when the folder exists, so every read can call it.
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static RegistryKey OpenProductRegKey()
        {
            // CreateSubKey opens the key or creates it; the caller must dispose the returned key.
            return Registry.CurrentUser.CreateSubKey(@"Software\Mars\" + ProductName);
        }
    }
}
