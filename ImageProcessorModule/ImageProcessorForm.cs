/*
 * Builds a settings window in which each row pairs an editor with a refresher, and whose picture
 * shows the last searched frame with a crop that can be dragged. When any setting changes, every
 * refresher runs under the refreshing flag, so writing values into the editors does not write them
 * back to the settings; the crop is then moved to the processor's new CropRectangle. Dragging the
 * crop turns it back into zoom and offset percents, which changes the settings and so snaps the
 * crop to the ratio. On close the form unhooks its handlers, reloads the settings unless OK was
 * chosen, stores its location, saves, and disposes the frame, processor and crop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ImageProcessorModule.Properties;

namespace ImageProcessorModule
{
    /// <summary>
    /// The processing settings window. Edits go to Settings.Default at once, so the crop drawn
    /// over the last frame follows them; OK saves them and Cancel reloads them.
    /// </summary>
    public class ImageProcessorForm : Form
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel { AutoSize = true, ColumnCount = 2 };
        private readonly PictureBox picture = new PictureBox { Size = new Size(320, 240), BackColor = Color.DimGray };
        /// <summary>
        /// The control of every editor row, all enabled or disabled together when LockedMode
        /// changes.
        /// </summary>
        private readonly List<Control> editors = new List<Control>();
        /// <summary>
        /// One action per number, check or colour row that copies its setting into its editor, run
        /// in the order the rows were added.
        /// </summary>
        private readonly List<Action> refreshers = new List<Action>();
        /// <summary>
        /// Detection is run again on the copy of the last frame so the crop can be worked out from
        /// the current settings; null when no frame had been searched.
        /// </summary>
        private readonly ImageProcessor processor;
        /// <summary>
        /// Null unless a frame exists and a face was found in it, so every use checks for null.
        /// </summary>
        private readonly ResizableRectangle crop;
        /// <summary>
        /// True while refreshers write settings into editors, so the editors' change handlers do
        /// not write the same values back.
        /// </summary>
        private bool refreshing;

        public ImageProcessorForm()
        {
            var settings = Settings.Default;
            Text = "Processing settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // An empty stored location centres the window; otherwise Manual makes the Location
            // below take effect.
            StartPosition = settings.ProcessingWindowLocation.IsEmpty ? FormStartPosition.CenterScreen : FormStartPosition.Manual;
            Location = settings.ProcessingWindowLocation;

            AddHeader("Crop");
            AddCheck("Apply crop", s => s.ApplyCropSettings, (s, v) => s.ApplyCropSettings = v);
            AddNumber("Width ratio", 1, 100, 1, s => s.WidthRatio, (s, v) => s.WidthRatio = v);
            AddNumber("Height ratio", 1, 100, 1, s => s.HeightRatio, (s, v) => s.HeightRatio = v);
            // The minimum of 1 keeps ZoomV2 from reaching zero, since the crop height is divided
            // by it.
            AddNumber("Face height, % of crop", 1, 100, 0, s => s.ZoomV2, (s, v) => s.ZoomV2 = (int)v);
            AddNumber("Face centre from left, %", 0, 100, 0, s => s.HorizontalOffsetV2, (s, v) => s.HorizontalOffsetV2 = (int)v);
            AddNumber("Face centre from top, %", 0, 100, 0, s => s.VerticalOffsetV2, (s, v) => s.VerticalOffsetV2 = (int)v);
            AddHeader("Colour");
            AddNumber("Brightness", -100, 100, 0, s => s.Brightness, (s, v) => s.Brightness = (int)v);
            AddNumber("Contrast", -100, 100, 0, s => s.Contrast, (s, v) => s.Contrast = (int)v);
            // Its minimum of 0.1 keeps the 1 / Gamma exponent in AdjustColours finite; one decimal
            // place makes the step 0.1.
            AddNumber("Gamma", 0.1m, 5, 1, s => (decimal)s.Gamma, (s, v) => s.Gamma = (float)v);
            AddNumber("Sharpness", 0, 10, 0, s => s.Sharpness, (s, v) => s.Sharpness = (int)v);
            AddHeader("Format");
            AddCheck("Resize", s => s.ResizingEnabled, (s, v) => s.ResizingEnabled = v);
            // ResultSize is a Size, so each box writes a whole new value that keeps the other side
            // from the current setting.
            AddNumber("Width", 0, 10000, 0, s => s.ResultSize.Width, (s, v) => s.ResultSize = new Size((int)v, s.ResultSize.Height));
            AddNumber("Height", 0, 10000, 0, s => s.ResultSize.Height, (s, v) => s.ResultSize = new Size(s.ResultSize.Width, (int)v));
            AddCheck("Enlarge smaller pictures", s => s.EnlargeEnabled, (s, v) => s.EnlargeEnabled = v);
            AddHeader("Frame");
            // FrameEffect is stored as a number; the box shows only whether it is 1, and clearing
            // it writes 0.
            AddCheck("Rounded corners", s => s.FrameEffect == 1, (s, v) => s.FrameEffect = v ? 1 : 0);
            AddNumber("Corner radius", 1, 1000, 0, s => s.RoundedCornerRad, (s, v) => s.RoundedCornerRad = (uint)v);
            AddColour("Background", s => s.RoundedCornerBackground, (s, v) => s.RoundedCornerBackground = v);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // Clicking sets the form's DialogResult, but Configure shows the form modelessly, so
            // Close is called here; OnFormClosed then reads that DialogResult.
            ok.Click += (s, e) => Close();
            cancel.Click += (s, e) => Close();
            // Enter and Escape press these buttons, so they also set DialogResult before closing.
            AcceptButton = ok;
            CancelButton = cancel;

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            table.Controls.Add(buttons);
            table.SetColumnSpan(buttons, 2);

            // LastFrame returns a new copy, which the picture then owns and disposes on close.
            var frame = ImageProcessor.LastFrame;
            if (frame != null)
            {
                // The frame is at detection size (longest side at most 320), and the picture
                // matches it, so crop coordinates in frame pixels are picture pixels.
                picture.Size = frame.Size;
                picture.Image = frame;
                // Detecting on the same small copy puts FaceRectangle and CropRectangle in the
                // picture's pixels; the empty fallback is never used, because the crop is only
                // made when a face was found.
                processor = new ImageProcessor(frame, Rectangle.Empty);
                if (processor.RawRectangles.Count > 0)
                {
                    crop = new ResizableRectangle(processor.CropRectangle);
                    crop.SetControl(picture);
                    crop.Changed += OnCropChanged;
                }
            }

            var layout = new FlowLayoutPanel { AutoSize = true };
            layout.Controls.AddRange(new Control[] { picture, table });
            Controls.Add(layout);

            // Fills the editors before the handlers are hooked, and places the crop from the
            // current settings.
            RefreshEditors();
            // Applies the current LockedMode once, since the event only reports later changes.
            OnLockedModeChanged(null, EventArgs.Empty);
            settings.PropertyChanged += OnSettingsChanged;
            // Both handlers hang on static objects, so OnFormClosed must unhook them or the closed
            // form would keep receiving changes.
            ImageProcessor.LockedModeChanged += OnLockedModeChanged;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            var settings = Settings.Default;
            settings.PropertyChanged -= OnSettingsChanged;
            ImageProcessor.LockedModeChanged -= OnLockedModeChanged;
            // Any close that did not set OK throws the edits away by reloading the saved settings.
            if (DialogResult != DialogResult.OK)
            {
                settings.Reload();
            }

            // The location is set after Reload, so it is saved in every case.
            settings.ProcessingWindowLocation = Location;
            settings.Save();

            if (processor != null) processor.Dispose();
            if (crop != null) crop.Dispose();
            // The picture's image is the LastFrame copy, disposed after the processor that was
            // built from it.
            if (picture.Image != null) picture.Image.Dispose();
            base.OnFormClosed(e);
        }

        private void OnLockedModeChanged(object sender, EventArgs e)
        {
            // A disabled picture takes no mouse presses, so the crop stays where it is.
            picture.Enabled = !ImageProcessor.LockedMode;
            // Only editor rows are disabled; OK and Cancel are not in the list, so the window can
            // still be closed.
            editors.ForEach(c => c.Enabled = !ImageProcessor.LockedMode);
        }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any setting change, whether from an editor, a crop drag or elsewhere, refreshes
            // every editor and the crop.
            RefreshEditors();
        }

        /// <summary>
        /// The dragged crop gives the zoom and the offsets; when a percent changes, its shape snaps to the ratio.
        /// Steps that change no percent are kept, so a slow drag follows the mouse.
        /// </summary>
        private void OnCropChanged(object sender, EventArgs e)
        {
            var settings = Settings.Default;
            var face = processor.FaceRectangle;
            var r = crop.Rectangle;
            Func<double, int> percent = v => (int)Math.Round(Math.Max(0, Math.Min(100, v * 100)));
            // Example: a face 60 high in a crop 200 high gives 30; the floor of 1 matches the
            // editor's minimum.
            var zoom = Math.Max(1, percent((double)face.Height / r.Height));
            // Where the face centre sits across the crop, clamped to 0..100; a centre at x 150 in
            // a crop starting at 100 and 200 wide gives 25.
            var horizontal = percent((face.X + face.Width / 2.0 - r.X) / r.Width);
            var vertical = percent((face.Y + face.Height / 2.0 - r.Y) / r.Height);
            // Unchanged percents cause no settings change and so no refresh, so the crop keeps the
            // dragged rectangle instead of snapping back.
            if (zoom == settings.ZoomV2 && horizontal == settings.HorizontalOffsetV2 && vertical == settings.VerticalOffsetV2)
                return;
            // Each assignment raises PropertyChanged and so RefreshEditors, which places the crop
            // from CropRectangle, making its width follow WidthRatio:HeightRatio.
            settings.ZoomV2 = zoom;
            settings.HorizontalOffsetV2 = horizontal;
            settings.VerticalOffsetV2 = vertical;
        }

        private void RefreshEditors()
        {
            refreshing = true;
            refreshers.ForEach(r => r());
            refreshing = false;

            if (crop != null)
            {
                // Puts the crop where the new settings place it, then redraws the picture so the
                // overlay follows.
                crop.Rectangle = processor.CropRectangle;
                picture.Invalidate();
            }
        }

        private void AddHeader(string text)
        {
            var label = new Label { Text = text, AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            table.Controls.Add(label);
            // The header spans both columns, so the next row starts in the first column again.
            table.SetColumnSpan(label, 2);
        }

        private void AddRow(string caption, Control editor)
        {
            // Each row adds exactly two controls, filling both columns of the two-column table in
            // order.
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(editor);
            editors.Add(editor);
        }

        private void AddNumber(string caption, decimal min, decimal max, int decimals, Func<Settings, decimal> get, Action<Settings, decimal> set)
        {
            var box = new NumericUpDown { Minimum = min, Maximum = max, DecimalPlaces = decimals, Increment = decimals > 0 ? 0.1m : 1 };
            box.ValueChanged += (s, e) => { if (!refreshing) set(Settings.Default, box.Value); };
            // The setting is clamped into the box's range because NumericUpDown throws when Value
            // is outside Minimum..Maximum.
            refreshers.Add(() => box.Value = Math.Max(min, Math.Min(max, get(Settings.Default))));
            AddRow(caption, box);
        }

        private void AddCheck(string caption, Func<Settings, bool> get, Action<Settings, bool> set)
        {
            var check = new CheckBox { AutoSize = true };
            check.CheckedChanged += (s, e) => { if (!refreshing) set(Settings.Default, check.Checked); };
            refreshers.Add(() => check.Checked = get(Settings.Default));
            AddRow(caption, check);
        }

        private void AddColour(string caption, Func<Settings, Color> get, Action<Settings, Color> set)
        {
            var button = new Button { FlatStyle = FlatStyle.Flat };
            button.Click += (s, e) =>
            {
                using (var dialog = new ColorDialog { Color = get(Settings.Default) })
                {
                    // The colour is written only on OK; the resulting settings change runs the
                    // refresher, which shows it as the button's BackColor.
                    if (dialog.ShowDialog(this) == DialogResult.OK) set(Settings.Default, dialog.Color);
                }
            };
            refreshers.Add(() => button.BackColor = get(Settings.Default));
            AddRow(caption, button);
        }
    }
}
