/*
 * Show creates a window only when none exists or the last one has been disposed by closing, and
 * otherwise reuses it; the lazy camera commands are first resolved when a window is created.
 */
namespace Mars.inPhoto.Core.Tlc
{
    using System;

    using Mars.Common;
    using Mars.inPhoto.Core.UI;

    /// <summary>
    /// Keeps one time-lapse window; Show brings it up again while it is open.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class TimeLapseCaptureUI : ITimeLapseCaptureUI
    {
        private readonly Lazy<ICameraCommandsHandler> commands;

        private TimeLapseCaptureForm form;

        public TimeLapseCaptureUI(Lazy<ICameraCommandsHandler> commands)
        {
            this.commands = commands;
        }

        public void Show()
        {
            if (this.form == null || this.form.IsDisposed)
            {
                this.form = new TimeLapseCaptureForm(this.commands.Value);
            }
            this.form.Show();
            this.form.Activate();
        }
    }
}
