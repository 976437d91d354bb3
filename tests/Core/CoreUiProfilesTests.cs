/*
 * Tests the profile workflow from creation to deletion. A MessagingDouble is queued with the
 * profile name so ProfilesUI.NewProfile can take it, and two handlers record the name sent by
 * ProfileChanged and whether LatestProfileModified fired. The test then changes a setting, loads
 * the profile in ProfileManagerForm to get the saved value back, and deletes the profile. The
 * finally block unhooks the static events, removes the profile and puts back and saves ImagePrefix
 * and Profile, so the shared user settings end as they began.
 */
namespace Mars.Tests.Core
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using Mars.Common.Profiles;
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Profiles;
    using Mars.inPhoto.Core.Properties;

    using Xunit;

    public class CoreUiProfilesTests
    {
        private const string Name = "CoreUiProfilesTest";

        /// <summary>
        /// Runs once for the class, before its first test, so ProfileStore knows the Core settings
        /// when profiles are created and loaded.
        /// </summary>
        static CoreUiProfilesTests()
        {
            ProfileStore.Register(new CoreModuleAppSettings());
        }

        [Fact]
        public void SavedProfileIsMarkedWhenChangedRestoredOnLoadAndDeleted()
        {
            var messaging = new MessagingDouble();
            messaging.Inputs.Enqueue(Name);
            // The original prefix and profile are kept here so the finally block can write them
            // back.
            string changed = null, prefix = Settings.Default.ImagePrefix, profile = Settings.Default.Profile;
            bool modified = false;
            EventHandler<EventArgs<string>> onChanged = (s, e) => changed = e.Data;
            EventHandler onModified = (s, e) => modified = true;
            // Set before the profile is saved, so the profile holds "before" and getting it back
            // later proves the load worked.
            Settings.Default.ImagePrefix = "before";
            CoreModuleAppSettings.ProfileChanged += onChanged;
            CoreModuleAppSettings.LatestProfileModified += onModified;
            try
            {
                new ProfilesUI(messaging, null).NewProfile();
                Assert.Equal(Name, Settings.Default.Profile);
                Assert.Equal(Name, changed);
                // Saving a new profile must not count as a change to it.
                Assert.False(modified);
                Settings.Default.ImagePrefix = "after";
                Assert.True(modified);
                using (var manager = new ProfileManagerForm(messaging))
                {
                    manager.Show();
                    // Which button loads and which deletes depends on their order in Controls:
                    // index 0 loads the selected profile and index 1 deletes it.
                    var buttons = manager.Controls.OfType<Button>().ToArray();
                    manager.Controls.OfType<ListBox>().Single().SelectedItem = Name;
                    buttons[0].PerformClick();
                    Assert.Equal("before", Settings.Default.ImagePrefix);
                    buttons[1].PerformClick();
                    Assert.DoesNotContain(Name, ProfileStore.Names);
                    // Deleting the active profile leaves no current profile.
                    Assert.Equal(string.Empty, Settings.Default.Profile);
                }
            }
            finally
            {
                // The events are static, so the handlers must be removed or they would outlive
                // this test.
                CoreModuleAppSettings.ProfileChanged -= onChanged;
                CoreModuleAppSettings.LatestProfileModified -= onModified;
                ProfileStore.Delete(Name);
                Settings.Default.ImagePrefix = prefix;
                Settings.Default.Profile = profile;
                Settings.Default.Save();
            }
        }
    }
}
