/*
 * Forwards update checks to Updater, passing checkDate through unchanged.
 */
namespace Mars.inPhoto.Core.Services
{
    using Mars.Common.Updates;

    public class UpdaterService : IUpdaterService
    {
        public void CheckUpdate(bool checkDate)
        {
            Updater.CheckUpdate(checkDate);
        }
    }
}
