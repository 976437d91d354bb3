namespace Mars.inPhoto.Core.Options
{
	partial class FileOptionsPage
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileOptionsPage));
			this.label4 = new System.Windows.Forms.Label();
			this.btnResetCounter = new System.Windows.Forms.Button();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.cbAskSave = new System.Windows.Forms.CheckBox();
			this.cbSeparateDay = new System.Windows.Forms.CheckBox();
			this.cbSeparateMonth = new System.Windows.Forms.CheckBox();
			this.cbSeparateYear = new System.Windows.Forms.CheckBox();
			this.cbFlatternDate = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtNextImage = new System.Windows.Forms.TextBox();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtDirectory = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.cbUseCounter = new System.Windows.Forms.CheckBox();
			this.cbOverwrite = new System.Windows.Forms.CheckBox();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbSizeLimit = new System.Windows.Forms.CheckBox();
			this.udSizeLimit = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.udResolution = new System.Windows.Forms.NumericUpDown();
			this.cbSetResolution = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udSizeLimit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udResolution)).BeginInit();
			this.SuspendLayout();
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// btnResetCounter
			// 
			resources.ApplyResources(this.btnResetCounter, "btnResetCounter");
			this.btnResetCounter.Name = "btnResetCounter";
			this.btnResetCounter.UseVisualStyleBackColor = true;
			this.btnResetCounter.Click += new System.EventHandler(this.btnResetCounter_Click);
			// 
			// btnBrowse
			// 
			resources.ApplyResources(this.btnBrowse, "btnBrowse");
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// cbAskSave
			// 
			resources.ApplyResources(this.cbAskSave, "cbAskSave");
			this.cbAskSave.Name = "cbAskSave";
			this.cbAskSave.UseVisualStyleBackColor = true;
			// 
			// cbSeparateDay
			// 
			resources.ApplyResources(this.cbSeparateDay, "cbSeparateDay");
			this.cbSeparateDay.Name = "cbSeparateDay";
			this.cbSeparateDay.UseVisualStyleBackColor = true;
			this.cbSeparateDay.CheckedChanged += new System.EventHandler(this.cbDateRelatedCheckedChanged);
			// 
			// cbSeparateMonth
			// 
			resources.ApplyResources(this.cbSeparateMonth, "cbSeparateMonth");
			this.cbSeparateMonth.Name = "cbSeparateMonth";
			this.cbSeparateMonth.UseVisualStyleBackColor = true;
			this.cbSeparateMonth.CheckedChanged += new System.EventHandler(this.cbDateRelatedCheckedChanged);
			// 
			// cbSeparateYear
			// 
			resources.ApplyResources(this.cbSeparateYear, "cbSeparateYear");
			this.cbSeparateYear.Name = "cbSeparateYear";
			this.cbSeparateYear.UseVisualStyleBackColor = true;
			this.cbSeparateYear.CheckedChanged += new System.EventHandler(this.cbDateRelatedCheckedChanged);
			// 
			// cbFlatternDate
			// 
			resources.ApplyResources(this.cbFlatternDate, "cbFlatternDate");
			this.cbFlatternDate.Name = "cbFlatternDate";
			this.cbFlatternDate.UseVisualStyleBackColor = true;
			this.cbFlatternDate.CheckedChanged += new System.EventHandler(this.GenerateImageName);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtNextImage
			// 
			resources.ApplyResources(this.txtNextImage, "txtNextImage");
			this.txtNextImage.Name = "txtNextImage";
			this.txtNextImage.ReadOnly = true;
			// 
			// txtPrefix
			// 
			resources.ApplyResources(this.txtPrefix, "txtPrefix");
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.TextChanged += new System.EventHandler(this.GenerateImageName);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtDirectory
			// 
			resources.ApplyResources(this.txtDirectory, "txtDirectory");
			this.txtDirectory.Name = "txtDirectory";
			this.txtDirectory.ReadOnly = true;
			this.txtDirectory.TextChanged += new System.EventHandler(this.GenerateImageName);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// cbUseCounter
			// 
			resources.ApplyResources(this.cbUseCounter, "cbUseCounter");
			this.cbUseCounter.Name = "cbUseCounter";
			this.cbUseCounter.UseVisualStyleBackColor = true;
			// 
			// cbOverwrite
			// 
			resources.ApplyResources(this.cbOverwrite, "cbOverwrite");
			this.cbOverwrite.Name = "cbOverwrite";
			this.cbOverwrite.UseVisualStyleBackColor = true;
			// 
			// cbQuality
			// 
			this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuality.FormattingEnabled = true;
			resources.ApplyResources(this.cbQuality, "cbQuality");
			this.cbQuality.Name = "cbQuality";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cbSizeLimit
			// 
			resources.ApplyResources(this.cbSizeLimit, "cbSizeLimit");
			this.cbSizeLimit.Name = "cbSizeLimit";
			this.cbSizeLimit.UseVisualStyleBackColor = true;
			// 
			// udSizeLimit
			// 
			resources.ApplyResources(this.udSizeLimit, "udSizeLimit");
			this.udSizeLimit.Maximum = new decimal(new int[] {
			4194304,
			0,
			0,
			0});
			this.udSizeLimit.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.udSizeLimit.Name = "udSizeLimit";
			this.udSizeLimit.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// udResolution
			// 
			resources.ApplyResources(this.udResolution, "udResolution");
			this.udResolution.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.udResolution.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.udResolution.Name = "udResolution";
			this.udResolution.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// cbSetResolution
			// 
			resources.ApplyResources(this.cbSetResolution, "cbSetResolution");
			this.cbSetResolution.Name = "cbSetResolution";
			this.cbSetResolution.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// FileOptionsPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.udResolution);
			this.Controls.Add(this.cbSetResolution);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.udSizeLimit);
			this.Controls.Add(this.cbSizeLimit);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cbQuality);
			this.Controls.Add(this.cbOverwrite);
			this.Controls.Add(this.cbUseCounter);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtDirectory);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnResetCounter);
			this.Controls.Add(this.cbAskSave);
			this.Controls.Add(this.cbSeparateDay);
			this.Controls.Add(this.cbSeparateMonth);
			this.Controls.Add(this.cbSeparateYear);
			this.Controls.Add(this.cbFlatternDate);
			this.Controls.Add(this.txtNextImage);
			this.Controls.Add(this.txtPrefix);
			this.Controls.Add(this.label6);
			this.Name = "FileOptionsPage";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udSizeLimit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udResolution)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtDirectory;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnResetCounter;
		private System.Windows.Forms.CheckBox cbAskSave;
		private System.Windows.Forms.CheckBox cbSeparateDay;
		private System.Windows.Forms.CheckBox cbSeparateMonth;
		private System.Windows.Forms.CheckBox cbSeparateYear;
		private System.Windows.Forms.CheckBox cbFlatternDate;
		private System.Windows.Forms.TextBox txtNextImage;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.CheckBox cbOverwrite;
		private System.Windows.Forms.CheckBox cbUseCounter;
		private System.Windows.Forms.CheckBox cbSizeLimit;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbQuality;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown udSizeLimit;
		private System.Windows.Forms.NumericUpDown udResolution;
		private System.Windows.Forms.CheckBox cbSetResolution;
		private System.Windows.Forms.Label label7;
	}
}
