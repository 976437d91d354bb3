/*
 * Shows a modal information box with the product name, a version line, and either the demo-mode
 * text or the licensed text, depending on ProtectionStatus.DemoMode.
 */
namespace Mars.inPhoto.Core.Services
{
    using System.Windows.Forms;

    using Mars.Common;
    using Mars.Common.LangRes;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Protection;

    public class AboutService : IAboutService
    {
        public void Show()
        {
            string licence = ProtectionStatus.DemoMode ? TxtRes.DemoMode : Resources.About_Licensed;
            // About_Version is a format string that takes the application version as {0}.
            string text = string.Format("{0}\n{1}\n{2}", AppInfo.ProductName, string.Format(Resources.About_Version, Application.ProductVersion), licence);
            MessageBox.Show(text, Resources.Main_About, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
