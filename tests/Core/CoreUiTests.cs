/*
 * Holds two UI tests. CoreUiOverlayTests passes itself to OverlayController as the IHasOverlay
 * target, so the overlay the controller sets lands in a field the test can inspect.
 * CoreUiTimeLapseTests stands in for TimeLapseCaptureForm's camera handler. CaptureToFile counts
 * calls and starts a stopwatch for the pending capture. The test loop pumps messages and completes
 * each capture through the CaptureCompleted subject 1.5 s after it starts, then checks that
 * exactly three captures ran and that none began while another was pending.
 */
namespace Mars.Tests.Core
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Subjects;
    using System.Windows.Forms;

    using Mars.Common.Controls;
    using Mars.inPhoto.Core.Overlay;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Tlc;
    using Mars.inPhoto.Core.UI;

    using Xunit;

    public class CoreUiOverlayTests : IHasOverlay
    {
        private DrawOverlay overlay;

        /// <summary>
        /// Holds whatever the controller last set; null means no overlay is shown.
        /// </summary>
        public void SetOverlay(DrawOverlay overlay) => this.overlay = overlay;

        [Fact]
        public void GridAndCrossHairReplaceEachOtherAndToggleOff()
        {
            var controller = new OverlayController(this);
            controller.SelectGrid();
            var grid = this.overlay;
            controller.SelectCrossHair();
            Assert.NotNull(grid);
            Assert.NotEqual(grid, this.overlay);
            controller.SelectCrossHair();
            // Selecting the active overlay a second time turns it off.
            Assert.Null(this.overlay);
        }
    }

    public class CoreUiTimeLapseTests : ICameraCommandsHandler
    {
        private readonly Subject<Unit> completed = new Subject<Unit>();
        private readonly Stopwatch pending = new Stopwatch();
        private int captures;
        private bool overlapped;

        public IObservable<Unit> CaptureCompleted => this.completed;
        public bool IsCaptureToFileEnabled => true;

        public void CaptureToFile()
        {
            // Sticks at true once a capture starts while the stopwatch still runs, meaning the
            // previous capture had not been completed and Reset.
            this.overlapped |= this.pending.IsRunning;
            this.captures++;
            this.pending.Restart();
        }

        [Fact]
        public void TakesTheCountOfCapturesOneAtATime()
        {
            using (var form = new TimeLapseCaptureForm(this))
            {
                form.Show();
                var numbers = form.Controls.OfType<NumericUpDown>().ToArray();
                // By control order, the first box gets the interval of 1 and the second the count
                // of 3 that is asserted below.
                numbers[0].Value = 1;
                numbers[1].Value = 3;
                var button = form.Controls.OfType<Button>().Single();
                button.PerformClick();
                var watch = Stopwatch.StartNew();
                // The button text goes back to Tlc_Start when the run ends. The loop gives up
                // after 10 s, and DoEvents lets the form's messages run on this thread.
                while (button.Text != Resources.Tlc_Start && watch.ElapsedMilliseconds < 10000)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                    // Each capture takes 1.5 s, longer than the 1 s interval.
                    if (this.pending.ElapsedMilliseconds > 1500)
                    {
                        // Reset comes before OnNext. If the form starts the next capture inside
                        // OnNext, the stopwatch must already be stopped, or overlapped would be
                        // set wrongly.
                        this.pending.Reset();
                        this.completed.OnNext(Unit.Default);
                    }
                }
                Assert.Equal(3, this.captures);
                Assert.False(this.overlapped);
            }
        }
    }
}
