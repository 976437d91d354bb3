/*
 * Opens OptionsForm with a single page to check validation, saving through the page, and localized
 * resources. CoreSettingsScope sets and restores the Core settings around each test.
 */
namespace Mars.Tests.Core
{
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using Mars.Common.Options;
    using Mars.inPhoto.Core.Options;
    using Mars.inPhoto.Core.Properties;

    using Xunit;

    [Collection("Core settings")]
    public class CoreOptionsTests : CoreSettingsScope
    {
        private static T ShowPage<T>(OptionsForm form)
        {
            form.Show();
            // Show builds the controls. The page is then taken as the only T on the first tab of
            // the form's single TabControl.
            return form.Controls.OfType<TabControl>().Single().TabPages[0].Controls.OfType<T>().Single();
        }

        [Fact]
        public void BadPrefixDisablesOkUntilFixed()
        {
            // Appends the first invalid file-name character from '!' upward, skipping control
            // characters.
            Settings.Default.ImagePrefix = "bad" + Path.GetInvalidFileNameChars().First(c => c >= '!');
            using (var form = new OptionsForm(new IOptionPage[] { new FileOptionsPage() }))
            {
                var page = ShowPage<FileOptionsPage>(form);

                Assert.NotEmpty(page.ErrorText);
                Assert.False(((Button)form.AcceptButton).Enabled);

                page.Reset();
                Assert.Empty(page.ErrorText);
                Assert.True(((Button)form.AcceptButton).Enabled);
            }
        }

        [Fact]
        public void SettingSavedThroughPageSurvivesReload()
        {
            Settings.Default.FaceTrackingSpeed = 9;
            Settings.Default.Save();
            using (var form = new OptionsForm(new IOptionPage[] { new ProcessingOptionsPage() }))
            {
                // Reset puts the page's fields back to defaults, so OK saves a face tracking speed
                // of 5 over the 9 saved just before.
                ShowPage<ProcessingOptionsPage>(form).Reset();
                ((Button)form.AcceptButton).PerformClick();
            }

            Settings.Default.Reload();
            Assert.Equal(5, Settings.Default.FaceTrackingSpeed);
        }

        [Fact]
        public void RussianStringsShipBesideEnglish()
        {
            // The same key resolves per culture: the ru resources give Russian text and the
            // invariant culture gives English.
            Assert.Equal("Файл", Resources.ResourceManager.GetString("Main_MenuFile", new CultureInfo("ru")));
            Assert.Equal("File", Resources.ResourceManager.GetString("Main_MenuFile", CultureInfo.InvariantCulture));
        }
    }
}
