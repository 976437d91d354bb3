/*
 * Exposes a CountdownTimer as a service, passing Enabled and Seconds straight through and tying
 * its callbacks to the busy indicator and the status text.
 */
namespace Mars.inPhoto.Core.Services
{
    public class TimerService : ITimerService
    {
        private readonly CountdownTimer timer;

        private readonly IBusyIndicatorService indicator;

        private readonly IStatusService status;

        public bool Enabled
        {
            get
            {
                return this.timer.Enabled;
            }
            set
            {
                this.timer.Enabled = value;
            }
        }

        public int Seconds
        {
            get
            {
                return this.timer.Seconds;
            }
            set
            {
                this.timer.Seconds = value;
            }
        }

        public TimerService(IBusyIndicatorService indicator, IStatusService status)
        {
            this.indicator = indicator;
            this.status = status;
            // The callbacks show the indicator, write the seconds left against the current Seconds
            // value (7 of 10 gives "Timer 7 seconds from 10"), and close the indicator.
            this.timer = new CountdownTimer(() => indicator.Show("Timer..."), secondsLeft => status.Update(string.Format("Timer {0} seconds from {1}", secondsLeft, this.Seconds)), () => indicator.Close());
        }

        public void Start()
        {
            this.timer.Start();
        }
    }
}
