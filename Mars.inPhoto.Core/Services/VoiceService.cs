/*
 * One prompt label lives as long as the shared service: AddCountDownControl puts it on the host
 * form and records the live view, Start loads its text, RunInformant shows it across the view's
 * top 50 pixels with a sound, and ResetInformant hides it.
 */
namespace Mars.inPhoto.Core.Services
{
    using System.Drawing;
    using System.Media;
    using System.Windows.Forms;

    using Mars.Common;
    using Mars.inPhoto.Core.Properties;

    /// <summary>
    /// Shows "look at the camera" over the top of the live view at the moment of capture, with the
    /// system sound where the machine has one.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class VoiceService : IVoiceService
    {
        private readonly Label informant = new Label
            {
                Visible = false,
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold),
                BackColor = Color.Black,
                ForeColor = Color.Yellow
            };

        private Control liveView;

        public void Start()
        {
            this.informant.Text = Resources.Voice_LookAtCamera;
        }

        public void AddCountDownControl(Control parent, Control liveView)
        {
            this.liveView = liveView;
            parent.Controls.Add(this.informant);
        }

        public void RunInformant()
        {
            if (this.liveView == null)
            {
                return;
            }
            this.informant.Bounds = new Rectangle(this.liveView.Left, this.liveView.Top, this.liveView.Width, 50);
            this.informant.Visible = true;
            this.informant.BringToFront();
            // Refresh repaints at once rather than waiting for the message queue, so the prompt is
            // on screen even if the UI thread stays busy after this call.
            this.informant.Refresh();
            SystemSounds.Asterisk.Play();
        }

        public void ResetInformant()
        {
            this.informant.Visible = false;
        }
    }
}
