/*
 * Shows a fixed-size modal list of camera info objects and reports which one was picked. The
 * caller fills the list with SetCameras before showing the form, then reads SelectedCameraInfo
 * after an OK result. Double-clicking an entry acts the same as pressing OK.
 */
namespace Mars.inPhoto.Core.Controls
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using Mars.inPhoto.Core.Properties;

    public class CameraSelectForm : Form
    {
        /// <summary>
        /// DisplayMember makes each entry show its DisplayName property instead of ToString.
        /// </summary>
        private readonly ListBox list = new ListBox { Bounds = new Rectangle(10, 10, 300, 150), DisplayMember = "DisplayName" };

        public CameraSelectForm()
        {
            this.Text = Resources.Dlg_SelectCamera;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(320, 205);

            var ok = new Button { Text = Resources.Dlg_Ok, DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 170, 75, 25) };
            var cancel = new Button { Text = Resources.Dlg_Cancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 170, 75, 25) };
            // PerformClick closes the dialog with DialogResult.OK, because the OK button carries
            // that result.
            this.list.DoubleClick += (s, e) => ok.PerformClick();
            this.Controls.AddRange(new Control[] { this.list, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        public ICameraInfo SelectedCameraInfo
        {
            get { return this.list.SelectedItem as ICameraInfo; }
        }

        public void SetCameras(IList<ICameraInfo> cameras, string currentId)
        {
            this.list.Items.Clear();
            this.list.Items.AddRange(cameras.Cast<object>().ToArray());
            // Preselects the camera whose ID equals currentId, falling back to the first one. With
            // an empty list nothing is selected, and SelectedCameraInfo then returns null.
            this.list.SelectedItem = cameras.FirstOrDefault(c => c.ID == currentId) ?? cameras.FirstOrDefault();
        }
    }
}
