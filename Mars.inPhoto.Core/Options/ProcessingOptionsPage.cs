/*
 * Edits the image-processing, face-detection, face-tracking and zebra exposure settings as one
 * options page. The host calls LoadFromSettings to copy Settings.Default into the controls, Reset
 * to put back built-in defaults, and SaveToSettings to write the controls back. ErrorText never
 * reports a problem, while ApplyAfterRestartText compares the pending zebra bounds with the stored
 * ones. All controls are stacked in one top-down panel, with each numeric box under its label.
 */
namespace Mars.inPhoto.Core.Options
{
    using System.Windows.Forms;

    using Mars.Common.Options;
    using Mars.inPhoto.Core.Properties;

    /// <summary>
    /// Face detection and tracking in the live view, and the bounds of the exposure control.
    /// </summary>
    public class ProcessingOptionsPage : UserControl, IOptionPage
    {
        private readonly CheckBox cbEnableImageProcessing = new CheckBox { Text = Resources.Options_EnableImageProcessing, AutoSize = true };
        private readonly CheckBox cbEnableFaceDetection = new CheckBox { Text = Resources.Options_EnableFaceDetection, AutoSize = true };
        private readonly CheckBox cbEnableFaceTracking = new CheckBox { Text = Resources.Options_EnableFaceTracking, AutoSize = true };
        /// <summary>
        /// Accepts 1..100; assigning a stored value outside this range makes NumericUpDown throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private readonly NumericUpDown udFaceTrackingSpeed = new NumericUpDown { Minimum = 1, Maximum = 100 };
        /// <summary>
        /// Minimum keeps the NumericUpDown default of 0, so both lightness boxes take 0..255.
        /// </summary>
        private readonly NumericUpDown udZebraMinLightness = new NumericUpDown { Maximum = 255 };
        private readonly NumericUpDown udZebraMaxLightness = new NumericUpDown { Maximum = 255 };
        private readonly CheckBox cbZebraClipToFaceRect = new CheckBox { Text = Resources.Options_ZebraClipToFaceRect, AutoSize = true };

        public ProcessingOptionsPage()
        {
            this.Text = Resources.Options_Processing;

            // WrapContents false keeps every control in a single column rather than flowing into a
            // second one when the page is short.
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(8) };
            panel.Controls.AddRange(
                new Control[]
                    {
                        this.cbEnableImageProcessing, this.cbEnableFaceDetection, this.cbEnableFaceTracking,
                        NewLabel(Resources.Options_FaceTrackingSpeed), this.udFaceTrackingSpeed,
                        NewLabel(Resources.Options_ZebraMinLightness), this.udZebraMinLightness,
                        NewLabel(Resources.Options_ZebraMaxLightness), this.udZebraMaxLightness,
                        this.cbZebraClipToFaceRect
                    });
            this.Controls.Add(panel);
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
            var s = Settings.Default;
            this.cbEnableImageProcessing.Checked = s.EnableImageProcessing;
            this.cbEnableFaceDetection.Checked = s.EnableFaceDetection;
            this.cbEnableFaceTracking.Checked = s.EnableFaceTracking;
            // Settings hold ints, while NumericUpDown.Value is decimal; the int widens implicitly
            // here and is cast back in SaveToSettings.
            this.udFaceTrackingSpeed.Value = s.FaceTrackingSpeed;
            this.udZebraMinLightness.Value = s.ZebraMinLightness;
            this.udZebraMaxLightness.Value = s.ZebraMaxLightness;
            this.cbZebraClipToFaceRect.Checked = s.ZebraClipToFaceRect;
        }

        public void SaveToSettings()
        {
            var s = Settings.Default;
            s.EnableImageProcessing = this.cbEnableImageProcessing.Checked;
            s.EnableFaceDetection = this.cbEnableFaceDetection.Checked;
            s.EnableFaceTracking = this.cbEnableFaceTracking.Checked;
            // With DecimalPlaces left at 0 the boxes hold whole numbers, so the int casts lose
            // nothing.
            s.FaceTrackingSpeed = (int)this.udFaceTrackingSpeed.Value;
            s.ZebraMinLightness = (int)this.udZebraMinLightness.Value;
            s.ZebraMaxLightness = (int)this.udZebraMaxLightness.Value;
            s.ZebraClipToFaceRect = this.cbZebraClipToFaceRect.Checked;
        }

        /// <summary>
        /// Changes only the controls; the settings change when SaveToSettings runs. Defaults are
        /// all three processing switches on, speed 5, zebra bounds 20..235 and no clipping to the
        /// face rectangle.
        /// </summary>
        public void Reset()
        {
            this.cbEnableImageProcessing.Checked = true;
            this.cbEnableFaceDetection.Checked = true;
            this.cbEnableFaceTracking.Checked = true;
            this.udFaceTrackingSpeed.Value = 5;
            this.udZebraMinLightness.Value = 20;
            this.udZebraMaxLightness.Value = 235;
            this.cbZebraClipToFaceRect.Checked = false;
        }

        public string ErrorText
        {
            // An empty string means the page has no input error to report.
            get { return string.Empty; }
        }

        /// <summary>
        /// ExposureControlProcessor reads the zebra bounds once, at start.
        /// </summary>
        public string ApplyAfterRestartText
        {
            get
            {
                // Compares the controls with the stored settings, so after SaveToSettings both
                // match and the text is empty again. For example, raising the minimum from 20 to
                // 30 before saving returns the restart message.
                var changed = (int)this.udZebraMinLightness.Value != Settings.Default.ZebraMinLightness
                              || (int)this.udZebraMaxLightness.Value != Settings.Default.ZebraMaxLightness;
                return changed ? Resources.Options_ExposureControlRestart : string.Empty;
            }
        }

        private static Label NewLabel(string text)
        {
            // The top margin of 8 separates each label from the control above it.
            return new Label { Text = text, AutoSize = true, Margin = new Padding(3, 8, 3, 0) };
        }
    }
}
