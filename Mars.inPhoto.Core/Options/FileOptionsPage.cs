/*
 * Options page for saving images: folder, file-name prefix, counter, date parts, JPEG quality,
 * size limit and forced resolution. LoadFromSettings copies Settings.Default into the controls.
 * SaveToSettings writes them back and keeps the ForceDPI registry value in step, while Reset
 * restores defaults without saving. Most control changes run GenerateImageName. It validates the
 * prefix and folder through the ErrorProvider, shows a shortened preview of the next file path and
 * asks the parent OptionsForm to refresh its errors.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mars.Common;
using Mars.Common.Options;
using Mars.inPhoto.Core.Processing;
using Mars.inPhoto.Core.Properties;
using Microsoft.Win32;

namespace Mars.inPhoto.Core.Options
{
	public partial class FileOptionsPage : UserControl, IOptionPage
	{
		/// <summary>
		/// Holds a quality percentage; ToString gives the combo text, so 85 shows as "85%".
		/// Settings store compression as 100 minus this value.
		/// </summary>
		struct QualityComboItem
		{
			public int Value { get; set; }
			public override string ToString()
			{
				return string.Format("{0}%", Value);
			}
		}

		readonly char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
		readonly char[] invalidPathChars = Path.GetInvalidPathChars();
		readonly string invalidFileNameCharsStr;
		readonly string invalidPathCharsStr;

		public FileOptionsPage()
		{
			InitializeComponent();
			// Only characters from '!' upward go into the message, which drops control characters
			// and space. The full arrays are still used for validation.
			var fileChars = invalidFileNameChars.Where(chr => chr >= '!');
			invalidFileNameCharsStr = string.Join(" ", fileChars);

			var pathChars = invalidPathChars.Where(chr => chr >= '!');
			invalidPathCharsStr = string.Join(" ", pathChars);

			cbSizeLimit.CheckedChanged += (s, e) =>
			{
				udSizeLimit.Enabled = cbSizeLimit.Checked;
			};
			cbUseCounter.CheckedChanged += GenerateImageName;
			cbSetResolution.CheckedChanged += (s, e) =>
			{
				udResolution.Enabled = cbSetResolution.Checked;
			};
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (var dlg = new FolderBrowserDialog())
			{
				dlg.SelectedPath = GetExistingParentPath(txtDirectory.Text);
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;

				txtDirectory.Text = dlg.SelectedPath;
			}
		}

		/// <summary>
		/// Walks up from the path to the nearest directory that exists, so the folder dialog opens
		/// somewhere valid. For example, "D:\Photos\Old\New" with only "D:\Photos" present returns
		/// "D:\Photos". It returns an empty string when even the root is missing.
		/// </summary>
		private string GetExistingParentPath(string path)
		{
			var directoryInfo = new DirectoryInfo(path);
			if (!directoryInfo.Root.Exists)
				return "";

			while (!directoryInfo.Exists)
			{
				directoryInfo = directoryInfo.Parent;
			}

			return directoryInfo.FullName;
		}

		private void btnResetCounter_Click(object sender, EventArgs e)
		{
			// The counter is reset in settings immediately, not when the page is saved.
			Settings.Default.ImageCounter = 1;

			GenerateImageName(sender, e);
		}

		private void cbDateRelatedCheckedChanged(object sender, EventArgs e)
		{
			var dateOptions = new[]
			                  {
			                  	cbSeparateYear.Checked,
			                  	cbSeparateMonth.Checked,
			                  	cbSeparateDay.Checked
			                  };
			// Flattening is enabled only when at least two of year, month and day are checked.
			// Year alone leaves it disabled, while year plus day enables it.
			cbFlatternDate.Enabled = dateOptions.Count(x => x) > 1;
			GenerateImageName(sender, e);
		}

		private void GenerateImageName(object sender, EventArgs e)
		{
			try
			{
				var hasError = ValidateFolderAndPrefix();
				if (hasError)
				{
					txtNextImage.Text = string.Empty;
					btnResetCounter.Enabled = false;
					return;
				}

				btnResetCounter.Enabled = true;

				// Uses the current control states rather than saved settings, so the preview
				// follows unsaved edits. It always previews a JPEG name.
				var parameters = 
						new FileNameGenerator.Params( false /* doesn't matter */ )
						{
							ImagePrefix = txtPrefix.Text,
							UseImageCounter = cbUseCounter.Checked,
							FlattenDate = cbFlatternDate.Checked,
							SeparateYear = cbSeparateYear.Checked,
							SeparateMonth = cbSeparateMonth.Checked,
							SeparateDay = cbSeparateDay.Checked
						};

				var imageName = FileNameGenerator.GetCurrentName(ImageFormat.Jpeg, parameters);

				var directory = txtDirectory.Text + '\\';
				// Keeps the preview near 45 characters by replacing the middle of the directory
				// with "..". Directory 40 and name 15: deleteLen 10, start 15, end 25, so the
				// directory's first 15 characters, "..", its last 15, then the name. When the
				// start clamps to 3, the rest of the directory is dropped.
				if (directory.Length + imageName.Length > 45)
				{
					// с учётом разделителей
					int deleteLen = directory.Length + imageName.Length - 45;
					int deleteStart = Math.Max((directory.Length - deleteLen) / 2, 3);
					int deleteEnd = deleteStart == 3 ? directory.Length : ((directory.Length + deleteLen) / 2);
					var userVisibleFilename = directory.Substring(0, deleteStart);
					userVisibleFilename += "..";
					userVisibleFilename += directory.Substring(deleteEnd);
					txtNextImage.Text = userVisibleFilename + imageName;
				}
				else
					txtNextImage.Text = directory + imageName;
			}
			finally
			{
				// Runs even after the early return, so the parent form's error state is always
				// refreshed.
				UpdateParentErrors();
			}
		}

		/// <summary>
		/// The prefix error is attached to the prefix box and the folder error to the browse
		/// button. They are checked independently, so both can show at once, and the result is true
		/// if either fails.
		/// </summary>
		private bool ValidateFolderAndPrefix()
		{
			bool hasError = false;

			if (txtPrefix.Text.IndexOfAny(invalidFileNameChars) >= 0)
			{
				string errTxt = Resources.Options_WrongPrefix + " " + invalidFileNameCharsStr;
				errorProvider.SetError(txtPrefix, errTxt);
				hasError = true;
			}
			else
			{
				errorProvider.SetError(txtPrefix, null);
			}
			
			if (txtDirectory.Text.IndexOfAny(invalidPathChars) >= 0)
			{
				string errTxt = Resources.Options_WrongFolder + " " + invalidPathCharsStr;
				errorProvider.SetError(btnBrowse, errTxt);
				hasError = true;
			}
			else
			{
				errorProvider.SetError(btnBrowse, null);
			}

			return hasError;
		}

		private void UpdateParentErrors()
		{
			var form = ParentForm as OptionsForm;
			if (form == null)
				return;

			form.UpdateErrors();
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
			get { return this; }
		}

		public void LoadFromSettings()
		{
			txtDirectory.Text = Settings.Default.ImageFolder;
			txtPrefix.Text = Settings.Default.ImagePrefix;
			cbAskSave.Checked = Settings.Default.AskBeforeSave;
			cbFlatternDate.Checked = Settings.Default.FlattenDate;
			cbSeparateDay.Checked = Settings.Default.SeparateDay;
			cbSeparateMonth.Checked = Settings.Default.SeparateMonth;
			cbSeparateYear.Checked = Settings.Default.SeparateYear;

			if (string.IsNullOrEmpty(txtDirectory.Text))
			{
				txtDirectory.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}

			// Called after the date checkboxes are loaded, so the flatten option's enabled state
			// and the preview match them.
			cbDateRelatedCheckedChanged(null, EventArgs.Empty);

			cbOverwrite.Checked = Settings.Default.OverwriteExistingImage;
			cbUseCounter.Checked = Settings.Default.UseImageCounter;
			FillComboQuality();
			// Needs FillComboQuality to have filled the items first.
			cbQuality.SelectedIndex = GetSelectedQuality();
			udSizeLimit.Enabled = cbSizeLimit.Checked = Settings.Default.LimitImageSize;
			udSizeLimit.Value = Settings.Default.ImageSizeLimit;

			udResolution.Enabled = cbSetResolution.Checked = Settings.Default.SetImageResolution;
			// A stored resolution of 1 or less is shown as 300.
			udResolution.Value = Settings.Default.ImageResolution > 1 ? Settings.Default.ImageResolution : 300;
		}

		private void FillComboQuality()
		{
			var values = new[] { 100, 95, 90, 85, 80, 70, 60, 50, 40, 30, 20, 10 };
			Array.ForEach(values, x => cbQuality.Items.Add(new QualityComboItem { Value = x }));
		}

		/// <summary>
		/// Maps the stored compression back to an item: compression 15 selects 85%. A value that is
		/// not in the list selects index 0 (100%).
		/// </summary>
		private int GetSelectedQuality()
		{
			for (int i = 0; i < cbQuality.Items.Count; i++)
			{
				if (((QualityComboItem)cbQuality.Items[i]).Value == 100 - Settings.Default.ImageCompression)
				{
					return i;
				}
			}

			return 0;
		}

		public void SaveToSettings()
		{
			Settings.Default.ImageFolder = txtDirectory.Text;
			Settings.Default.ImagePrefix = txtPrefix.Text;
			Settings.Default.AskBeforeSave = cbAskSave.Checked;
			Settings.Default.FlattenDate = cbFlatternDate.Checked;
			Settings.Default.SeparateDay = cbSeparateDay.Checked;
			Settings.Default.SeparateMonth = cbSeparateMonth.Checked;
			Settings.Default.SeparateYear = cbSeparateYear.Checked;
			Settings.Default.OverwriteExistingImage = cbOverwrite.Checked;
			Settings.Default.UseImageCounter = cbUseCounter.Checked;
			// With nothing selected, the default item's Value is 0, so compression is stored as
			// 100.
			QualityComboItem selected = (cbQuality.SelectedItem as QualityComboItem?) ?? new QualityComboItem();
			Settings.Default.ImageCompression = 100 - selected.Value;
			Settings.Default.LimitImageSize = cbSizeLimit.Checked;
			Settings.Default.ImageSizeLimit = (int)udSizeLimit.Value;
			Settings.Default.SetImageResolution = cbSetResolution.Checked;
			Settings.Default.ImageResolution = (int)udResolution.Value;

			UpdateResolutionOverrideInRegistry();
		}

		/// <summary>
		/// The value is written while forced resolution is on and deleted otherwise. Passing false
		/// to DeleteValue means an absent value causes no exception.
		/// </summary>
		private void UpdateResolutionOverrideInRegistry()
		{
			using (RegistryKey key = AppInfo.OpenProductRegKey())
			{
				if (Settings.Default.SetImageResolution)
					key.SetValue("ForceDPI", Settings.Default.ImageResolution);
				else
					key.DeleteValue("ForceDPI", false);
			}
		}

		public void Reset()
		{
			txtDirectory.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			txtPrefix.Text = string.Empty;
			cbAskSave.Checked = false;
			cbFlatternDate.Checked = false;
			cbSeparateDay.Checked = false;
			cbSeparateMonth.Checked = false;
			cbSeparateYear.Checked = false;
			cbDateRelatedCheckedChanged(null, EventArgs.Empty);
			cbOverwrite.Checked = false;
			cbUseCounter.Checked = true;
			cbQuality.SelectedIndex = 0;
			cbSizeLimit.Checked = false;
			udSizeLimit.Enabled = false;
			udSizeLimit.Text = "";
			cbSetResolution.Checked = false;
			udResolution.Enabled = false;
			udResolution.Text = "";
		}

		/// <summary>
		/// Joins the prefix and folder errors with a newline, or returns an empty string when
		/// neither is set.
		/// </summary>
		public string ErrorText
		{
			get
			{
				string fileNameError = errorProvider.GetError(txtPrefix);
				string pathError = errorProvider.GetError(btnBrowse);
				string retVal = fileNameError ?? string.Empty;
				if (!string.IsNullOrEmpty(pathError))
				{
					if (!string.IsNullOrEmpty(retVal))
					{
						retVal += Environment.NewLine;
					}
					retVal += pathError;
				}
				return retVal;
			}
		}

		public string ApplyAfterRestartText
		{
			get
			{
				return string.Empty;
			}
			
		}

		#endregion
	}
}
