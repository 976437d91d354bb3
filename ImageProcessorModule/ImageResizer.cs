/*
 * Scales an image with linear interpolation to the largest size that keeps its aspect ratio within
 * given bounds, closing one-pixel rounding gaps and keeping each side at least 5 pixels.
 */
using System;
using System.Drawing;
using Mars.Common.Tools;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace ImageProcessorModule
{
    internal class ImageResizer
    {
        public Image<Bgr, byte> Resize(Image<Bgr, byte> image, Size bounds)
        {
            var resultSize = CalcResultSize(image.Size, bounds);
            return image.Resize(resultSize.Width, resultSize.Height, INTER.CV_INTER_LINEAR);
        }

        private Size CalcResultSize(Size imageSize, Size bounds)
        {
            var ratio = (double)imageSize.Width / imageSize.Height;

            // Two candidates fill either the bounds width or the bounds height. For a 400x300
            // image in 200x200 bounds they are 200x150 and 267x200, and the first is used when
            // FitsIn accepts it.
            var ratioWidth = new Size(bounds.Width, Convert.ToInt32(bounds.Width / ratio));
            var ratioHeight = new Size(Convert.ToInt32(bounds.Height * ratio), bounds.Height);

            var resultSize = ratioWidth.FitsIn(bounds) ? ratioWidth : ratioHeight;

            // Convert.ToInt32 rounds, so a side can end one pixel short of its bound; that side is
            // then stretched to the bound exactly.
            if (resultSize.Width == bounds.Width && resultSize.Height + 1 == bounds.Height)
                resultSize.Height = bounds.Height;

            if (resultSize.Width + 1 == bounds.Width && resultSize.Height == bounds.Height)
                resultSize.Width = bounds.Width;

            // Small images creates errors
            resultSize.Width = Math.Max(5, resultSize.Width);
            resultSize.Height = Math.Max(5, resultSize.Height);

            return resultSize;
        }
    }
}
