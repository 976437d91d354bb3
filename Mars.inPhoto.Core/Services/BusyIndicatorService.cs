/*
 * Shows one progress form over a parent control while work runs, and the instance is shared. Show
 * and Close only schedule their work on the given scheduler and return at once. The form is
 * created on the first Show, centred on the parent and kept centred as the parent resizes, and
 * Close disposes it. SetParent must be called before Show, since both the form and the centring
 * use the parent.
 */
namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Drawing;
    using System.Reactive.Concurrency;
    using System.Windows.Forms;
    using Mars.Common;
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Controls;
    using System.Reactive.Linq;

    [ServiceMeta(Shared = true)]
    internal class BusyIndicatorService : IBusyIndicatorService
    {
        private readonly IScheduler scheduler;

        private Control parent;

        private ProgressForm form;
        
        public BusyIndicatorService(IScheduler scheduler)
        {
            this.scheduler = scheduler;
        }

        public void SetParent(Control parent)
        {
            parent.NotNull("parent");
            this.parent = parent;
        }

        public void Show(String message)
        {
            this.scheduler.Schedule(
                () =>
                    {
                        // One indicator at a time: a second Show before Close takes the new message.
                        if (this.form != null)
                        {
                            this.form.Text = message;
                            return;
                        }

                        this.form = new ProgressForm
                                        {
                                            Parent = this.parent,
                                            Text = message,
                                            TabStop = false
                                        };

                        this.form.BringToFront();
                        this.form.Show();

                        this.CenterIndicator(null, null);

                        this.parent.SizeChanged += this.CenterIndicator;

                        // Pumps pending messages so the new form gets painted.
                        Application.DoEvents();
                    });
        }

        public void Close()
        {
            this.scheduler.Schedule(
                () =>
                    {
                        // Unhooking runs even when no form is open; removing a handler that was
                        // never added has no effect.
                        this.parent.SizeChanged -= this.CenterIndicator;

                        if (this.form == null)
                        {
                            return;
                        }

                        this.form.Dispose();
                        this.form = null;

                        Application.DoEvents();
                    });
        }

        private void CenterIndicator(object sender, EventArgs e)
        {
            // An 800 by 600 parent and a 200 by 100 form give location (300, 250).
            this.form.Location = new Point((this.parent.Width - this.form.Width) / 2, (this.parent.Height - this.form.Height) / 2);
        }
    }
}
