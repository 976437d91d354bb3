/*
 * Checks a configured URL for the newest version string and tells the user through Notify when it
 * is above the running program's version. A manual check reports every outcome. An automatic check
 * stays silent unless an update exists, and runs only once UpdatePeriod has passed since
 * LastUpdateCheck. The check time is saved before the download, so a failed request still counts
 * as a check.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Mars.Tests")]

namespace Mars.Common.Updates
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Reflection;
    using System.Windows.Forms;
    using Mars.Common.LangRes;
    using Mars.Common.Logging;
    using Mars.Common.Properties;

    public enum UpdatePeriod
    {
        [Description("Never")]
        Never,

        [Description("Daily")]
        Daily,

        [Description("Weekly")]
        Weekly,

        [Description("Monthly")]
        Monthly
    }

    public static class Updater
    {
        /// <summary>
        /// Shows a message to the user; tests replace it.
        /// </summary>
        internal static Action<string> Notify = text => MessageBox.Show(text, AppInfo.ProductName);

        /// <summary>
        /// Reads the latest version from Settings.UpdateUrl and tells when it is newer. With
        /// checkDate (the automatic check), nothing happens before the UpdatePeriod has passed
        /// and only a newer version is told.
        /// </summary>
        public static void CheckUpdate(bool checkDate)
        {
            var settings = Settings.Default;
            // Never is handled by IsDue returning false, so automatic checks under Never always
            // stop here.
            if (checkDate && !IsDue(settings.UpdatePeriod, settings.LastUpdateCheck))
            {
                return;
            }

            if (string.IsNullOrEmpty(settings.UpdateUrl))
            {
                if (!checkDate)
                {
                    Notify(TxtRes.UpdateUrlNotSet);
                }

                return;
            }

            settings.LastUpdateCheck = DateTime.Now;
            settings.Save();
            try
            {
                string latest;
                using (var client = new WebClient())
                {
                    latest = client.DownloadString(settings.UpdateUrl).Trim();
                }

                // Falls back to this assembly when GetEntryAssembly returns null.
                var current = (Assembly.GetEntryAssembly() ?? typeof(Updater).Assembly).GetName().Version;
                if (new Version(latest) > current)
                {
                    Notify(string.Format(TxtRes.UpdateAvailable, latest));
                }
                else if (!checkDate)
                {
                    Notify(TxtRes.UpToDate);
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
                if (!checkDate)
                {
                    Notify(string.Format(TxtRes.UpdateFailed, e.Message));
                }
            }
        }

        private static bool IsDue(UpdatePeriod period, DateTime lastCheck)
        {
            switch (period)
            {
                case UpdatePeriod.Daily:
                    // A check at 09:00 under Daily becomes due at 09:00 the next day.
                    return DateTime.Now >= lastCheck.AddDays(1);
                case UpdatePeriod.Weekly:
                    return DateTime.Now >= lastCheck.AddDays(7);
                case UpdatePeriod.Monthly:
                    // AddMonths clamps to the month's length, so a check on the 31st becomes due
                    // on the last day of a shorter next month.
                    return DateTime.Now >= lastCheck.AddMonths(1);
                default:
                    return false;
            }
        }
    }
}
