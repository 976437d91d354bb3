namespace Mars.inPhoto.Core.Concurrency
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;

    public static class SchedulerExtensions
    {
        /// <summary>
        /// Runs the action on the scheduler and blocks until it is done; runs it inline when the
        /// caller is already on the control's thread, which would otherwise dead-lock.
        /// </summary>
        public static void ScheduleAndWait(this IScheduler scheduler, Action action)
        {
            var controlScheduler = scheduler as ControlScheduler;
            if (controlScheduler != null && !controlScheduler.Control.InvokeRequired)
            {
                action();
                return;
            }

            Observable.Start(action, scheduler).Wait();
        }
    }
}
