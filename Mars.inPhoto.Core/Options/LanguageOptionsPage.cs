/*
 * Lists the available languages and stores the chosen one's Id as the Language setting. A change
 * is reported as needing a restart rather than applied at once.
 */
namespace Mars.inPhoto.Core.Options
{
    using System;
    using System.Windows.Forms;
    using Mars.Common.Options;
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Properties;

    public class LanguageOptionsPage : UserControl, IOptionPage
    {
        private System.ComponentModel.IContainer components;
        private ListBox listLanguages;

        public LanguageOptionsPage()
        {
            InitializeComponent();
        }

        #region IOptionPage Members

        public string Caption
        {
            get
            {
                return Text;
            }
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        public void LoadFromSettings()
        {
            // Clear drops the single item that InitializeComponent adds from resources, so only
            // the Languages.GetList entries remain.
            listLanguages.Items.Clear();
            listLanguages.Items.AddRange(Languages.GetList());
            listLanguages.SelectedItem = Languages.SelectedLanguage;
        }

        public void SaveToSettings()
        {
            // A selected item is required here: with none, the cast yields null and reading Id
            // throws.
            Languages.Language language = (Languages.Language)listLanguages.SelectedItem;
            Settings.Default.Language = language.Id;
        }

        public void Reset()
        {
        }

        public string ErrorText
        {
            get
            {
                return String.Empty;
            }
        }

        public string ApplyAfterRestartText
        {
            get
            {
                // Compares the selection against the stored setting, so the notice appears only
                // while they differ. OptionsForm reads this before Save for that reason.
                Languages.Language language = (Languages.Language)listLanguages.SelectedItem;
                return (language.Id != Settings.Default.Language) ? Resources.Options_LanguageSelected : String.Empty;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguageOptionsPage));
            listLanguages = new ListBox();
            SuspendLayout();

            listLanguages.Items.AddRange(new object[] { resources.GetString("listLanguages.Items") });
            resources.ApplyResources(listLanguages, "listLanguages");
            listLanguages.Name = "listLanguages";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(listLanguages);
            Name = "LanguageOptionsPage";
            ResumeLayout(false);
        }
    }
}
