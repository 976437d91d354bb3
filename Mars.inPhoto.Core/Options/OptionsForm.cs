/*
 * Modal dialog that hosts option pages as tabs and drives their lifecycle: load on show, reset on
 * request, then validate, save and persist on OK. The designer builds four built-in tabs. The
 * pages constructor keeps those whose type was requested, drops the rest, and appends tabs for any
 * other requested pages. Every handler iterates the same pages list.
 */
namespace Mars.inPhoto.Core.Options
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Mars.Common;
	using Mars.Common.Options;
	using Mars.inPhoto.Core.Properties;

	public class OptionsForm : Form
	{
		private IContainer components;
		private Button btnReset;
		private Button btnCancel;
		private Button btnOK;
		private TabControl tabControl;
		private TabPage tpSaveFile;
		private FileOptionsPage fileOptionsPage;
		private TabPage tpProcessing;
		private ProcessingOptionsPage processingOptionsPage;
		private TabPage tpLanguage;
		private LanguageOptionsPage languageOptionsPage;
		private TabPage tpGeneral;
		private GeneralOptionsPage generalOptionsPage;

		private readonly List<IOptionPage> pages = new List<IOptionPage>();

		/// <summary>
		/// With no pages passed, all designer tabs stay but the pages list is empty, so load, reset
		/// and save do nothing.
		/// </summary>
		public OptionsForm()
		{
			InitializeComponent();
		}

		public OptionsForm(IEnumerable<IOptionPage> pages) : this()
		{
			this.pages.AddRange(pages);

			var includedPages = new List<IOptionPage>();
			// A copy: Mono's TabPageCollection enumerates live, so removing skips the next tab.
			foreach (TabPage item in tabControl.TabPages.Cast<TabPage>().ToList())
			{
				// Single throws unless the tab holds exactly one IOptionPage control.
				IOptionPage page = item.Controls.OfType<IOptionPage>().Single();

				int index = this.pages.FindIndex(x => x.GetType() == page.GetType());
				if (index >= 0)
				{
					// The passed instance is swapped for the designer's instance, so load and save
					// act on the control actually shown. Only the first page of a given type is
					// matched; a duplicate falls through to the loop below and gets its own tab.
					this.pages[index] = page;
					includedPages.Add(page);
				}
				else
				{
					tabControl.TabPages.Remove(item);
				}
			}

			foreach (IOptionPage page in this.pages.Where(x => !includedPages.Contains(x)))
			{
				var tabPage = new TabPage(page.Caption)
				{
					Padding = Padding.Empty,
					UseVisualStyleBackColor = true,
				};

				page.Control.Dock = DockStyle.Fill;
				page.Control.Margin = Padding.Empty;
				tabPage.Controls.Add(page.Control);

				tabControl.TabPages.Add(tabPage);
			}
		}

		private void FormLoad(object sender, EventArgs e)
		{
			pages.ForEach(x => x.LoadFromSettings());
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, Resources.Options_ResetDefault, AppInfo.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;

			pages.ForEach(x => x.Reset());
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Notices are gathered before Save because a page may compare its controls with stored
			// settings, which Save overwrites.
			var errors = pages.Select(x => x.ErrorText).Where(t => !string.IsNullOrEmpty(t)).ToList();
			var notices = pages.Select(x => x.ApplyAfterRestartText).Where(t => !string.IsNullOrEmpty(t)).ToList();

			// btnOK has no DialogResult of its own, so returning here keeps the dialog open with
			// nothing saved.
			if (errors.Count > 0)
			{
				MessageBox.Show(this, JoinStrings(errors), AppInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			Save();

			if (notices.Count > 0)
			{
				MessageBox.Show(this, JoinStrings(notices), AppInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}

			DialogResult = DialogResult.OK;
		}

		private static string JoinStrings(IEnumerable<string> strings)
		{
			return string.Join(Environment.NewLine, strings);
		}

		private void Save()
		{
			pages.ForEach(x => x.SaveToSettings());
			Settings.Default.Save();
			Common.Properties.Settings.Default.Save();
		}

		internal void UpdateErrors()
		{
			btnOK.Enabled = pages.Select(x => x.ErrorText).All(string.IsNullOrEmpty);
		}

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
			var resources = new ComponentResourceManager(typeof(OptionsForm));
			btnReset = new Button();
			btnCancel = new Button();
			btnOK = new Button();
			tabControl = new TabControl();
			tpGeneral = new TabPage();
			generalOptionsPage = new GeneralOptionsPage();
			tpSaveFile = new TabPage();
			fileOptionsPage = new FileOptionsPage();
			tpProcessing = new TabPage();
			processingOptionsPage = new ProcessingOptionsPage();
			tpLanguage = new TabPage();
			languageOptionsPage = new LanguageOptionsPage();
			tabControl.SuspendLayout();
			tpGeneral.SuspendLayout();
			tpSaveFile.SuspendLayout();
			tpProcessing.SuspendLayout();
			tpLanguage.SuspendLayout();
			SuspendLayout();

			resources.ApplyResources(btnReset, "btnReset");
			btnReset.Name = "btnReset";
			btnReset.UseVisualStyleBackColor = true;
			btnReset.Click += btnReset_Click;

			resources.ApplyResources(btnCancel, "btnCancel");
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Name = "btnCancel";
			btnCancel.UseVisualStyleBackColor = true;

			resources.ApplyResources(btnOK, "btnOK");
			btnOK.Name = "btnOK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += btnOK_Click;

			resources.ApplyResources(tabControl, "tabControl");
			tabControl.Controls.Add(tpGeneral);
			tabControl.Controls.Add(tpSaveFile);
			tabControl.Controls.Add(tpProcessing);
			tabControl.Controls.Add(tpLanguage);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;

			tpGeneral.Controls.Add(generalOptionsPage);
			resources.ApplyResources(tpGeneral, "tpGeneral");
			tpGeneral.Name = "tpGeneral";
			tpGeneral.UseVisualStyleBackColor = true;

			resources.ApplyResources(generalOptionsPage, "generalOptionsPage");
			generalOptionsPage.Name = "generalOptionsPage";

			tpSaveFile.Controls.Add(fileOptionsPage);
			resources.ApplyResources(tpSaveFile, "tpSaveFile");
			tpSaveFile.Name = "tpSaveFile";
			tpSaveFile.UseVisualStyleBackColor = true;

			resources.ApplyResources(fileOptionsPage, "fileOptionsPage");
			fileOptionsPage.Name = "fileOptionsPage";

			tpProcessing.Controls.Add(processingOptionsPage);
			resources.ApplyResources(tpProcessing, "tpProcessing");
			tpProcessing.Name = "tpProcessing";
			tpProcessing.UseVisualStyleBackColor = true;

			resources.ApplyResources(processingOptionsPage, "processingOptionsPage");
			processingOptionsPage.Name = "processingOptionsPage";

			tpLanguage.Controls.Add(languageOptionsPage);
			resources.ApplyResources(tpLanguage, "tpLanguage");
			tpLanguage.Name = "tpLanguage";
			tpLanguage.UseVisualStyleBackColor = true;

			resources.ApplyResources(languageOptionsPage, "languageOptionsPage");
			languageOptionsPage.Name = "languageOptionsPage";

			AcceptButton = btnOK;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			Controls.Add(tabControl);
			Controls.Add(btnReset);
			Controls.Add(btnCancel);
			Controls.Add(btnOK);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OptionsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Load += FormLoad;
			tabControl.ResumeLayout(false);
			tpGeneral.ResumeLayout(false);
			tpSaveFile.ResumeLayout(false);
			tpProcessing.ResumeLayout(false);
			tpLanguage.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
