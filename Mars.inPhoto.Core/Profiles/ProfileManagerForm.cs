/*
 * Shows a fixed-size dialog that lists the stored profile names, with buttons to load the selected
 * profile, delete it after a warning, or close. The list is filled from ProfileStore.Names when
 * the dialog is built and refilled after each delete, so it reflects the store only at those
 * moments. Loading goes through ProfilesUI.Load, which also records the name as the current
 * profile.
 */
namespace Mars.inPhoto.Core.Profiles
{
    using System.Drawing;
    using System.Windows.Forms;

    using Mars.Common.Profiles;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Services;

    /// <summary>
    /// The list of profiles with Load and Delete; deleting the current one leaves no current profile.
    /// </summary>
    public class ProfileManagerForm : Form
    {
        /// <summary>
        /// Fixed pixel bounds. The buttons sit at x 220 to 295, in the strip to its right within
        /// the 305-wide client area.
        /// </summary>
        private readonly ListBox list = new ListBox { Bounds = new Rectangle(10, 10, 200, 150) };

        public ProfileManagerForm(IMessagingService messaging)
        {
            this.Text = Resources.ProfileManager;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.ClientSize = new Size(305, 170);

            var load = new Button { Text = Resources.Profile_Load, Bounds = new Rectangle(220, 10, 75, 25) };
            var delete = new Button { Text = Resources.Profile_Delete, Bounds = new Rectangle(220, 40, 75, 25) };
            var close = new Button { Text = Resources.Main_Close, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(220, 135, 75, 25) };
            this.Controls.AddRange(new Control[] { this.list, load, delete, close });
            // Escape triggers the Close button, and its Cancel result ends the modal dialog.
            this.CancelButton = close;

            load.Click += (s, e) =>
                {
                    if (this.Selected != null)
                    {
                        ProfilesUI.Load(this.Selected);
                    }
                };
            delete.Click += (s, e) =>
                {
                    string name = this.Selected;
                    // When nothing is selected (Selected is null) or the warning is declined, the
                    // handler returns before anything is deleted.
                    if (name == null || !messaging.WarnDialog(string.Format(Resources.Profile_DeleteConfirm, name)))
                    {
                        return;
                    }
                    ProfileStore.Delete(name);
                    // The settings are saved at once, so the empty current name persists even if
                    // nothing else is saved afterwards.
                    if (name == Settings.Default.Profile)
                    {
                        Settings.Default.Profile = string.Empty;
                        Settings.Default.Save();
                    }
                    this.Fill();
                };
            this.Fill();
        }

        private string Selected
        {
            get { return this.list.SelectedItem as string; }
        }

        private void Fill()
        {
            this.list.Items.Clear();
            this.list.Items.AddRange(ProfileStore.Names);
        }
    }
}
