namespace Mars.inPhoto.Core.Twain
{
    using System;
    using System.IO;

    using Mars.Common;
    using Mars.inPhoto.Core.Messaging.Twain;

    /// <summary>
    /// Talks to the TWAIN data source through named signals: it sends TwainStart / TwainEnd, and is
    /// told TwainClose when the window hides and ImageReady when ImageFile is written.
    /// </summary>
    public class TwainMessenger : SignalListenerBase
    {
        public static readonly TwainMessenger Instance = new TwainMessenger();

        public static readonly string ImageFile = Path.Combine(AppInfo.DataFolder, "twain.jpg");

        private static readonly string Prefix = AppInfo.ProductName + ".";

        public event EventHandler OnTwainStart;

        public event EventHandler OnTwainEnd;

        private TwainMessenger()
            : base("TwainMessenger")
        {
        }

        public void NotifyTwainClose()
        {
            this.SendSignal(Prefix + "TwainClose");
        }

        public void NotifyImageReady()
        {
            this.SendSignal(Prefix + "ImageReady");
        }

        protected override bool CreateSemaphores()
        {
            return this.CreateSemaphore(Prefix + "TwainStart", () => this.Raise(this.OnTwainStart))
                   && this.CreateSemaphore(Prefix + "TwainEnd", () => this.Raise(this.OnTwainEnd));
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
