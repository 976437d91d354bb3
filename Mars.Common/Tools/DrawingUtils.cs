/*
 * Drawing helpers: stamping watermark text across a bitmap, scaling a size with rounding, and
 * bringing this process's form to the front from its handle.
 */
namespace Mars.Common.Tools
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public static class DrawingUtils
    {
        /// <summary>
        /// Draws the text large and half transparent across the middle of the picture.
        /// </summary>
        public static void DrawDemoText(Bitmap bitmap, string text)
        {
            using (var g = Graphics.FromImage(bitmap))
            using (var measureFont = new Font(FontFamily.GenericSansSerif, 100f, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                var measured = g.MeasureString(text, measureFont);
                // Measures at 100 px, then scales so the text takes at most 90% of the width and
                // 50% of the height. For a 1000x800 bitmap and a 500x120 measure, min(1.8, 3.33)
                // gives 180 px; the size never goes below 1 px.
                var emSize = Math.Max(1f, 100f * Math.Min(bitmap.Width * 0.9f / measured.Width, bitmap.Height * 0.5f / measured.Height));
                using (var font = new Font(FontFamily.GenericSansSerif, emSize, FontStyle.Bold, GraphicsUnit.Pixel))
                using (var brush = new SolidBrush(Color.FromArgb(128, Color.Gray)))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString(text, font, brush, new RectangleF(0, 0, bitmap.Width, bitmap.Height), format);
                }
            }
        }

        public static Size Scale(Size size, double scale)
        {
            // Math.Round rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
            return new Size((int)Math.Round(size.Width * scale), (int)Math.Round(size.Height * scale));
        }
    }

    public static class UnmanagedUtilities
    {
        /// <summary>
        /// Restores and activates the form behind the handle (managed: Mono has no user32).
        /// </summary>
        public static void BringAppToFront(IntPtr handle)
        {
            // Only a handle that belongs to a form in this process resolves; any other handle
            // returns without doing anything.
            var form = Control.FromHandle(handle) as Form;
            if (form == null)
            {
                return;
            }

            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }

            form.Activate();
        }
    }
}
