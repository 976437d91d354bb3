/*
 * A small tool window that runs a time-lapse session: Start subscribes to the completion stream,
 * starts a WinForms timer and asks for the first capture at once, and each tick asks for another.
 * busy marks a capture in flight, and taken counts completed ones until it reaches count, when the
 * run stops. A non-null completedSubscription is what marks a run as active.
 */
namespace Mars.inPhoto.Core.Tlc
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.UI;

    /// <summary>
    /// Captures Count files, one each Interval seconds; a tick while the previous capture has not
    /// completed is skipped, so captures never overlap.
    /// </summary>
    public class TimeLapseCaptureForm : Form
    {
        private readonly ICameraCommandsHandler commands;

        private readonly NumericUpDown interval = new NumericUpDown { Minimum = 1, Maximum = 86400, Value = 10, Bounds = new Rectangle(150, 10, 80, 20) };

        private readonly NumericUpDown count = new NumericUpDown { Minimum = 1, Maximum = 9999, Value = 10, Bounds = new Rectangle(150, 40, 80, 20) };

        private readonly Button startStop = new Button { Bounds = new Rectangle(10, 75, 100, 25) };

        private readonly Label progress = new Label { Bounds = new Rectangle(120, 80, 110, 20) };

        private readonly Timer timer = new Timer();

        private IDisposable completedSubscription;

        private int taken;

        private bool busy;

        public TimeLapseCaptureForm(ICameraCommandsHandler commands)
        {
            this.commands = commands;

            this.Text = Resources.Tlc_Title;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ClientSize = new Size(240, 110);
            this.Controls.AddRange(new Control[]
                {
                    new Label { Text = Resources.Tlc_Interval, Bounds = new Rectangle(10, 12, 135, 20) }, this.interval,
                    new Label { Text = Resources.Tlc_Count, Bounds = new Rectangle(10, 42, 135, 20) }, this.count,
                    this.startStop, this.progress
                });

            this.startStop.Click += (s, e) =>
                {
                    // completedSubscription is non-null only between StartCapture and StopCapture,
                    // so it tells whether this click starts or stops a run.
                    if (this.completedSubscription == null)
                    {
                        this.StartCapture();
                    }
                    else
                    {
                        this.StopCapture();
                    }
                };
            this.timer.Tick += (s, e) => this.Next();
            // Puts the form in its idle state: inputs enabled and the button showing the start
            // text.
            this.StopCapture();
        }

        private void StartCapture()
        {
            this.taken = 0;
            this.busy = false;
            this.interval.Enabled = this.count.Enabled = false;
            this.startStop.Text = Resources.Tlc_Stop;
            this.ShowProgress();
            // Subscribed before the first capture is requested so its completion cannot be missed.
            this.completedSubscription = this.commands.CaptureCompleted.Subscribe(_ => this.Completed());
            // Seconds to milliseconds: 10 gives 10000; the 86400 maximum gives 86400000, which
            // fits in an int.
            this.timer.Interval = (int)this.interval.Value * 1000;
            this.timer.Start();
            // The first capture happens now, not one interval after Start.
            this.Next();
        }

        private void StopCapture()
        {
            this.timer.Stop();
            if (this.completedSubscription != null)
            {
                this.completedSubscription.Dispose();
                this.completedSubscription = null;
            }
            this.interval.Enabled = this.count.Enabled = true;
            this.startStop.Text = Resources.Tlc_Start;
        }

        private void Next()
        {
            // A tick that finds a capture still running, or capturing disabled, is dropped, not
            // queued; the next try is one interval later.
            if (this.busy || !this.commands.IsCaptureToFileEnabled)
            {
                return;
            }
            // Set before the call: a capture that fails at once completes inside it.
            this.busy = true;
            this.commands.CaptureToFile();
        }

        private void Completed()
        {
            // Ignores completions while no capture of its own is in flight.
            if (!this.busy)
            {
                return;
            }
            this.busy = false;
            this.taken++;
            this.ShowProgress();
            // With count 3, the third completion makes taken 3 and ends the run.
            if (this.taken >= this.count.Value)
            {
                this.StopCapture();
            }
        }

        private void ShowProgress()
        {
            this.progress.Text = string.Format("{0} / {1}", this.taken, this.count.Value);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            this.StopCapture();
            this.timer.Dispose();
            base.OnFormClosed(e);
        }
    }
}
