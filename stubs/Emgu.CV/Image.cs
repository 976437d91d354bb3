// Stand-in for Emgu.CV (not served here): the image type with the few members its callers use,
// kept over a System.Drawing bitmap.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV.Structure
{
    /// <summary>
    /// Empty here, while Emgu's Bgr carries blue, green and red values.
    /// </summary>
    public struct Bgr
    {
    }

    public struct Gray
    {
    }
}

namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// Only two of Emgu's interpolation kinds exist here, and Resize treats any value other than
    /// nearest-neighbour as bilinear.
    /// </summary>
    public enum INTER
    {
        CV_INTER_NN = 0,
        CV_INTER_LINEAR = 1
    }
}

namespace Emgu.CV
{
    /// <summary>
    /// A picture in the colour TColor (Bgr or Gray); TDepth is byte here.
    /// </summary>
    public class Image<TColor, TDepth> : IDisposable where TColor : struct
    {
        private readonly Bitmap bitmap;

        public Image(Bitmap bitmap)
        {
            this.bitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(this.bitmap))
            {
                g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            }

            // A Gray image keeps four channels here, with each pixel's grey copied into red, green
            // and blue, whereas Emgu holds a single channel.
            if (typeof(TColor) == typeof(Gray))
            {
                var grey = this.GreyBytes();
                var pixels = new int[grey.Length];
                for (var i = 0; i < grey.Length; i++)
                {
                    pixels[i] = unchecked((int)0xFF000000) | grey[i] << 16 | grey[i] << 8 | grey[i];
                }

                this.Pixels(ImageLockMode.WriteOnly, data => Marshal.Copy(pixels, 0, data.Scan0, pixels.Length));
            }
        }

        public Bitmap Bitmap
        {
            get { return this.bitmap; }
        }

        public Size Size
        {
            get { return this.bitmap.Size; }
        }

        public Image<TColor, TDepth> Resize(int width, int height, INTER interpolationType)
        {
            using (var resized = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(resized))
                using (var attributes = new ImageAttributes())
                {
                    g.InterpolationMode = interpolationType == INTER.CV_INTER_NN ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    // Mirrored edges keep the border pixels from fading into transparency.
                    attributes.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(this.bitmap, new Rectangle(0, 0, width, height), 0, 0, this.bitmap.Width, this.bitmap.Height, GraphicsUnit.Pixel, attributes);
                }

                return new Image<TColor, TDepth>(resized);
            }
        }

        /// <summary>
        /// Luminance of each pixel, row by row.
        /// </summary>
        internal byte[] GreyBytes()
        {
            var pixels = new int[this.bitmap.Width * this.bitmap.Height];
            this.Pixels(ImageLockMode.ReadOnly, data => Marshal.Copy(data.Scan0, pixels, 0, pixels.Length));

            var grey = new byte[pixels.Length];
            for (var i = 0; i < pixels.Length; i++)
            {
                var p = pixels[i];
                grey[i] = (byte)((((p >> 16) & 0xFF) * 299 + ((p >> 8) & 0xFF) * 587 + (p & 0xFF) * 114) / 1000);
            }

            return grey;
        }

        private void Pixels(ImageLockMode mode, Action<BitmapData> action)
        {
            var data = this.bitmap.LockBits(new Rectangle(Point.Empty, this.bitmap.Size), mode, PixelFormat.Format32bppArgb);
            try
            {
                action(data);
            }
            finally
            {
                this.bitmap.UnlockBits(data);
            }
        }

        public void Dispose()
        {
            this.bitmap.Dispose();
        }
    }
}
