/*
 * Drives Updater.CheckUpdate against a local version file reached through a file URI, with Notify
 * swapped for a list that collects messages. Afterwards it puts back Notify, the three Common
 * settings it changed, and the absence of the settings file if there was none.
 */
namespace Mars.Tests.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Mars.Common;
    using Mars.Common.Properties;
    using Mars.Common.Updates;
    using Xunit;

    public class CommonUpdaterTests
    {
        [Fact]
        public void ChecksOnlyWhenPeriodPassedAndTellsUpToDateOnlyByHand()
        {
            var settings = Settings.Default;
            var settingsFile = Path.Combine(AppInfo.DataFolder, "Common.settings.xml");
            var hadSettingsFile = File.Exists(settingsFile);
            var old = new object[] { settings.UpdateUrl, settings.UpdatePeriod, settings.LastUpdateCheck };
            var versionFile = Path.GetTempFileName();
            var messages = new List<string>();
            var notify = Updater.Notify;
            Updater.Notify = messages.Add;
            try
            {
                File.WriteAllText(versionFile, "99.1.2\n");
                settings.UpdateUrl = new Uri(versionFile).AbsoluteUri;
                settings.UpdatePeriod = UpdatePeriod.Daily;
                // With a daily period, 23 hours since the last check gives no message. At 25 hours
                // the next call checks, reports 99.1.2 and stamps LastUpdateCheck with the current
                // time.
                settings.LastUpdateCheck = DateTime.Now.AddHours(-23);
                Updater.CheckUpdate(true);
                settings.LastUpdateCheck = DateTime.Now.AddHours(-25);
                Updater.CheckUpdate(true);
                Assert.True(settings.LastUpdateCheck > DateTime.Now.AddMinutes(-1));

                // The next CheckUpdate(true) falls within a day of the stamp just made, while
                // CheckUpdate(false) still checks and reports the latest version. With the period
                // set to Never, even a last check at MinValue adds no message.
                File.WriteAllText(versionFile, "0.1");
                Updater.CheckUpdate(true);
                Updater.CheckUpdate(false);
                settings.UpdatePeriod = UpdatePeriod.Never;
                settings.LastUpdateCheck = DateTime.MinValue;
                Updater.CheckUpdate(true);

                Assert.Equal(new[] { "A newer version 99.1.2 is available.", "You have the latest version." }, messages);
            }
            finally
            {
                Updater.Notify = notify;
                settings.UpdateUrl = (string)old[0];
                settings.UpdatePeriod = (UpdatePeriod)old[1];
                settings.LastUpdateCheck = (DateTime)old[2];
                // Saved so that later runs read the old values; the settings file is then dropped
                // if it did not exist before the test.
                settings.Save();
                if (!hadSettingsFile)
                {
                    File.Delete(settingsFile);
                }

                File.Delete(versionFile);
            }
        }
    }
}
