/*
 * Shows general application settings as one page of the options dialog. Eight checkboxes mirror
 * boolean settings in this assembly's Settings, and a drop-down picks the update-check period kept
 * in the shared Common settings. LoadFromSettings copies the stored values into the controls, and
 * SaveToSettings copies them back in memory only, leaving persistence to the caller. The page
 * reports no errors and no restart notice, so it never blocks or annotates the dialog's OK step.
 */
namespace Mars.inPhoto.Core.Options
{
    using System.Windows.Forms;
    using Mars.Common;
    using Mars.Common.Options;
    using Mars.Common.Properties;
    using Mars.Common.Updates;
    using Mars.inPhoto.Core.Properties;

    public class GeneralOptionsPage : UserControl, IOptionPage
    {
        private System.ComponentModel.IContainer components;
        private CheckBox cbHideToTray;
        private CheckBox cbCloseOnCapture;
        private Label lCheckForUpdates;
        private ComboBox cbUpdatesPeriod;
        private GroupBox groupBox1;
        private CheckBox cbShowCloseButton;
        private CheckBox cbTouchscreenInterface;
        private CheckBox cbShowProfileButton;
        private CheckBox cbShowCaptureToFileButton;
        private CheckBox cbShowCaptureToTwainButton;
        private CheckBox cbShowCaptureToClipboardButton;

        public GeneralOptionsPage()
        {
            this.InitializeComponent();
        }

        public string Caption
        {
            get { return this.Text; }
        }

        public Control Control
        {
            get { return this; }
        }

        public void LoadFromSettings()
        {
            this.cbHideToTray.Checked = Mars.inPhoto.Core.Properties.Settings.Default.HideToTray;
            this.cbCloseOnCapture.Checked = Mars.inPhoto.Core.Properties.Settings.Default.CloseOnCapture;
            this.cbShowProfileButton.Checked = Mars.inPhoto.Core.Properties.Settings.Default.ShowProfileButton;
            this.cbShowCloseButton.Checked = Mars.inPhoto.Core.Properties.Settings.Default.ShowCloseButton;
            this.cbTouchscreenInterface.Checked = Mars.inPhoto.Core.Properties.Settings.Default.TouchscreenInterface;
            this.cbShowCaptureToTwainButton.Checked = Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToTwainButton;
            this.cbShowCaptureToFileButton.Checked = Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToFileButton;
            this.cbShowCaptureToClipboardButton.Checked = Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToClipboardButton;

            // Setting DataSource rebuilds Items from the enum list, so the search below must run
            // after binding. Each entry is shown by its Description and valued by its
            // EnumParameter.
            this.cbUpdatesPeriod.DataSource = EnumList<UpdatePeriod>.GetEnumItemList(Mars.inPhoto.Core.Properties.Resources.ResourceManager);
            this.cbUpdatesPeriod.DisplayMember = "Description";
            this.cbUpdatesPeriod.ValueMember = "EnumParameter";

            // Linear search for the entry that matches the stored period, skipping anything that
            // is not an EnumItem<UpdatePeriod>. If none matches, idx stays -1 and the combo keeps
            // whatever selection binding gave it.
            var idx = -1;
            for (var i = 0; i < this.cbUpdatesPeriod.Items.Count; i++)
            {
                var item = this.cbUpdatesPeriod.Items[i] as EnumItem<UpdatePeriod>;
                if (item != null && item.EnumParameter == Common.Properties.Settings.Default.UpdatePeriod)
                {
                    idx = i;
                    break;
                }
            }

            if (idx > -1)
            {
                this.cbUpdatesPeriod.SelectedIndex = idx;
            }
        }

        public void SaveToSettings()
        {
            Mars.inPhoto.Core.Properties.Settings.Default.HideToTray = this.cbHideToTray.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.CloseOnCapture = this.cbCloseOnCapture.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.ShowProfileButton = this.cbShowProfileButton.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.ShowCloseButton = this.cbShowCloseButton.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.TouchscreenInterface = this.cbTouchscreenInterface.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToTwainButton = this.cbShowCaptureToTwainButton.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToFileButton = this.cbShowCaptureToFileButton.Checked;
            Mars.inPhoto.Core.Properties.Settings.Default.ShowCaptureToClipboardButton = this.cbShowCaptureToClipboardButton.Checked;

            // The checkbox values are already written above, so an empty selection (-1) or an item
            // of another type leaves only the stored update period unchanged.
            if (this.cbUpdatesPeriod.SelectedIndex < 0)
            {
                return;
            }

            var item = this.cbUpdatesPeriod.Items[this.cbUpdatesPeriod.SelectedIndex] as EnumItem<UpdatePeriod>;

            if (item == null)
            {
                return;
            }

            Common.Properties.Settings.Default.UpdatePeriod = item.EnumParameter;
        }

        /// <summary>
        /// Sets only the tray and close-on-capture boxes, both to checked, while the other
        /// checkboxes and the period keep their current values. Nothing reaches settings until
        /// SaveToSettings runs.
        /// </summary>
        public void Reset()
        {
            this.cbHideToTray.Checked = true;
            this.cbCloseOnCapture.Checked = true;
        }

        /// <summary>
        /// Always empty, so this page never disables OK or stops a save in OptionsForm.
        /// </summary>
        public string ErrorText
        {
            get { return string.Empty; }
        }

        public string ApplyAfterRestartText
        {
            get { return string.Empty; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, position and size come mostly from resources keyed by control name. Six display
        /// checkboxes are parented to groupBox1, while the tray and close-on-capture boxes, the
        /// label and the combo sit directly on the page. DropDownList stops typing a period outside
        /// the bound list.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralOptionsPage));
            this.cbHideToTray = new CheckBox();
            this.cbCloseOnCapture = new CheckBox();
            this.lCheckForUpdates = new Label();
            this.cbUpdatesPeriod = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.cbShowCaptureToFileButton = new CheckBox();
            this.cbShowCaptureToTwainButton = new CheckBox();
            this.cbShowProfileButton = new CheckBox();
            this.cbTouchscreenInterface = new CheckBox();
            this.cbShowCloseButton = new CheckBox();
            this.cbShowCaptureToClipboardButton = new CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.cbHideToTray, "cbHideToTray");
            this.cbHideToTray.Name = "cbHideToTray";
            this.cbHideToTray.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbCloseOnCapture, "cbCloseOnCapture");
            this.cbCloseOnCapture.Name = "cbCloseOnCapture";
            this.cbCloseOnCapture.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.lCheckForUpdates, "lCheckForUpdates");
            this.lCheckForUpdates.Name = "lCheckForUpdates";

            this.cbUpdatesPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbUpdatesPeriod.FormattingEnabled = true;
            resources.ApplyResources(this.cbUpdatesPeriod, "cbUpdatesPeriod");
            this.cbUpdatesPeriod.Name = "cbUpdatesPeriod";

            this.groupBox1.Controls.Add(this.cbShowCaptureToClipboardButton);
            this.groupBox1.Controls.Add(this.cbShowCaptureToFileButton);
            this.groupBox1.Controls.Add(this.cbShowCaptureToTwainButton);
            this.groupBox1.Controls.Add(this.cbShowProfileButton);
            this.groupBox1.Controls.Add(this.cbTouchscreenInterface);
            this.groupBox1.Controls.Add(this.cbShowCloseButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            resources.ApplyResources(this.cbShowCaptureToFileButton, "cbShowCaptureToFileButton");
            this.cbShowCaptureToFileButton.Name = "cbShowCaptureToFileButton";
            this.cbShowCaptureToFileButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbShowCaptureToTwainButton, "cbShowCaptureToTwainButton");
            this.cbShowCaptureToTwainButton.Name = "cbShowCaptureToTwainButton";
            this.cbShowCaptureToTwainButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbShowProfileButton, "cbShowProfileButton");
            this.cbShowProfileButton.Name = "cbShowProfileButton";
            this.cbShowProfileButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbTouchscreenInterface, "cbTouchscreenInterface");
            this.cbTouchscreenInterface.Name = "cbTouchscreenInterface";
            this.cbTouchscreenInterface.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbShowCloseButton, "cbShowCloseButton");
            this.cbShowCloseButton.Name = "cbShowCloseButton";
            this.cbShowCloseButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbShowCaptureToClipboardButton, "cbShowCaptureToClipboardButton");
            this.cbShowCaptureToClipboardButton.Name = "cbShowCaptureToClipboardButton";
            this.cbShowCaptureToClipboardButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cbUpdatesPeriod);
            this.Controls.Add(this.lCheckForUpdates);
            this.Controls.Add(this.cbHideToTray);
            this.Controls.Add(this.cbCloseOnCapture);
            this.Name = "GeneralOptionsPage";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
