namespace Mars.inPhoto.Core.Profiles
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Mars.Common.Profiles;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Services;
    using Mars.inPhoto.Core.UI;

    /// <summary>
    /// The profile commands over the profile store; Settings.Profile names the current profile.
    /// </summary>
    public class ProfilesUI : IProfilesUI
    {
        private readonly IMessagingService messaging;

        private readonly Lazy<IMainForm> mainForm;

        public ProfilesUI(IMessagingService messaging, Lazy<IMainForm> mainForm)
        {
            this.messaging = messaging;
            this.mainForm = mainForm;
        }

        /// <summary>
        /// Saves the current settings under a new name and makes it the current profile.
        /// </summary>
        public void NewProfile()
        {
            string name;
            if (!this.messaging.InputDialog(Resources.Main_MenuNewProfile, Resources.Profile_EnterName, out name)
                || string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            ProfileStore.Save(name.Trim());
            Load(name.Trim());
        }

        public void ShowSelectProfileMenu(Point anchor)
        {
            var menu = new ContextMenuStrip();
            foreach (var name in ProfileStore.Names)
            {
                var profile = name;
                menu.Items.Add(new ToolStripMenuItem(profile, null, (s, e) => Load(profile)) { Checked = profile == Settings.Default.Profile });
            }
            menu.Show(this.mainForm.Value.RightPanel, anchor);
        }

        /// <summary>
        /// Saves the current settings into the current profile, or into a new one when there is none.
        /// </summary>
        public void ShowUpdateProfile()
        {
            string name = Settings.Default.Profile;
            if (string.IsNullOrEmpty(name))
            {
                this.NewProfile();
                return;
            }
            if (this.messaging.WarnDialog(string.Format(Resources.Profile_UpdateConfirm, name)))
            {
                ProfileStore.Save(name);
            }
        }

        public void ShowManager()
        {
            using (var form = new ProfileManagerForm(this.messaging))
            {
                form.ShowDialog();
            }
        }

        internal static void Load(string name)
        {
            Settings.Default.Profile = name;
            ProfileStore.Load(name);
        }
    }
}
