/*
 * Drives the ImageProcessorForm configuration window by calling its PictureBox's protected mouse
 * handlers through reflection. Calling Configure twice must still leave one open form. Dragging
 * inside the crop moves it and lowers HorizontalOffsetV2, and ten 1-pixel drags of the bottom edge
 * lower ZoomV2. LockedMode must disable the inputs, and Cancel must bring back the offset. The
 * settings file at IPMSettingsProvider.FileName is saved first and restored or deleted at the end.
 * The shared collection stops these tests from running at the same time as IpmImageProcessorTests,
 * which changes the same settings.
 */
namespace Mars.Tests.Ipm
{
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using ImageProcessorModule;
    using ImageProcessorModule.Properties;
    using Xunit;

    [Collection("Ipm settings")]
    public class IpmImageProcessorFormTests
    {
        [Fact]
        public void ConfigureOpensOneWindowWhoseCropDragsLocksAndCancelReloads()
        {
            var file = new IPMSettingsProvider().FileName;
            var saved = File.Exists(file) ? File.ReadAllText(file) : null;
            var offset = Settings.Default.HorizontalOffsetV2;
            try
            {
                using (var frame = IpmImageProcessorTests.Face())
                using (var processor = new ImageProcessor(frame, Rectangle.Empty))
                {
                    ImageProcessor.Configure();
                    ImageProcessor.Configure();
                    var form = Application.OpenForms.OfType<ImageProcessorForm>().Single();
                    var controls = Descendants(form);
                    var picture = controls.OfType<PictureBox>().Single();
                    // A point 20 px inside the crop's top-left corner, so the press falls inside
                    // the crop.
                    var centre = processor.CropRectangle.Location + new Size(20, 20);
                    Mouse(picture, "OnMouseDown", centre);
                    Mouse(picture, "OnMouseMove", new Point(centre.X + 10, centre.Y));
                    Mouse(picture, "OnMouseUp", centre);
                    // A 10 px move to the right lowers the horizontal offset.
                    Assert.True(Settings.Default.HorizontalOffsetV2 < offset);

                    // ten 1-px steps of the bottom edge, each under half a percent, still grow the crop
                    var zoom = Settings.Default.ZoomV2;
                    var crop = processor.CropRectangle;
                    var bottom = new Point(crop.X + crop.Width / 2, crop.Bottom);
                    Mouse(picture, "OnMouseDown", bottom);
                    for (var y = 1; y <= 10; y++) Mouse(picture, "OnMouseMove", new Point(bottom.X, bottom.Y + y));
                    Mouse(picture, "OnMouseUp", bottom);
                    // A larger crop gives a smaller zoom value, so many small steps must still add
                    // up to a drop of more than 1.
                    Assert.True(Settings.Default.ZoomV2 < zoom - 1);

                    ImageProcessor.LockedMode = true;
                    // LockedMode takes effect on the window that is already open.
                    Assert.All(controls.OfType<NumericUpDown>(), b => Assert.False(b.Enabled));
                    Assert.False(picture.Enabled);

                    form.CancelButton.PerformClick();
                    // Cancel undoes the edits made above, which the offset checks.
                    Assert.Equal(offset, Settings.Default.HorizontalOffsetV2);
                }
            }
            finally
            {
                // LockedMode is static, so it is turned off again for the tests that follow.
                ImageProcessor.LockedMode = false;
                // A null means no file existed before, so the file is removed rather than
                // rewritten.
                if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
            }
        }

        /// <summary>
        /// Calls Control's protected OnMouseDown/Move/Up with a left-button event at the given
        /// point, without a real pointer. MethodInfo.Invoke dispatches virtually, so any override
        /// on the control runs too.
        /// </summary>
        private static void Mouse(Control control, string handler, Point location)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, location.X, location.Y, 0) });
        }

        private static Control[] Descendants(Control control)
        {
            // Flattens the tree depth-first, with each control listed before its own children.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c))).ToArray();
        }
    }
}
