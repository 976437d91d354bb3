namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    public class CountdownTimer
    {
        private readonly Action start;

        private readonly Action<int> tick;

        private readonly Action end;

        public bool Enabled { get; set; }

        public int Seconds { get; set; }

        public CountdownTimer(Action start, Action<int> tick, Action end)
        {
            this.start = start;
            this.tick = tick;
            this.end = end;
        }

        /// <summary>
        /// Runs start, then ticks with the seconds left (Seconds .. 1) once a second, pumping
        /// messages so the window keeps painting, then end. Returns at once when not Enabled.
        /// </summary>
        public void Start()
        {
            if (!this.Enabled)
            {
                return;
            }

            this.start();
            var watch = Stopwatch.StartNew();
            for (int left = this.Seconds; left > 0; left--)
            {
                this.tick(left);
                long due = (this.Seconds - left + 1) * 1000L;
                while (watch.ElapsedMilliseconds < due)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            this.end();
        }
    }
}
