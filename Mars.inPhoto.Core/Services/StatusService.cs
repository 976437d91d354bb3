namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Reactive.Concurrency;

    using Mars.inPhoto.Core.Concurrency;
    using Mars.inPhoto.Core.UI;

    /// <summary>
    /// Writes the main form's status text on the UI scheduler, inline when already on it, so a
    /// later status from the same call is not overwritten by an earlier one.
    /// </summary>
    public class StatusService : IStatusService
    {
        private readonly IScheduler scheduler;

        private readonly Lazy<IMainForm> mainForm;

        public StatusService(IScheduler scheduler, Lazy<IMainForm> mainForm)
        {
            this.scheduler = scheduler;
            this.mainForm = mainForm;
        }

        public void Update(string text)
        {
            this.scheduler.ScheduleAndWait(() => this.mainForm.Value.StatusText = text);
        }
    }
}
