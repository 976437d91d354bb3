/*
 * Draws a face detection result onto a preview bitmap in place. Without a face it adds a small
 * yellow square near the top-left corner. With a face it turns everything grey except the crop
 * area, outlines the face in yellow and frames the crop, red when it does not fit and green
 * otherwise.
 */
namespace Mars.inPhoto.Core.Processors
{
	using System;
	using System.Drawing;

    using Emgu.CV;
    using Emgu.CV.Structure;

    public static class FaceDrawer
    {
        private const int CropPenWidth = 2;

        private static readonly Pen yellowPen = new Pen(Brushes.Yellow, 1);

        private static readonly Pen greenPen = new Pen(Brushes.Green, CropPenWidth);

        private static readonly Pen redPen = new Pen(Brushes.Red, CropPenWidth);

        private static readonly Rectangle noFaceMarkerRect = new Rectangle(20, 20, 4, 4);

        private static readonly Point zeroPoint = new Point(0, 0);

        public static void DrawFace(Bitmap image, FaceDetectionResult result)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (result == null)
            {
                return;
            }

            using (var g = Graphics.FromImage(image))
            {
                if (!result.IsFaceDetected)
                {
                    g.DrawImage(image, zeroPoint);
                    g.DrawRectangle(yellowPen, noFaceMarkerRect);
                }
                else
                {
                    var r = result.Crop;

                    // The frame lies outside the crop by the pen width on every side: a crop of
                    // (100, 50, 200, 300) gives (98, 48, 204, 304).
                    var border = new Rectangle(r.X - CropPenWidth, r.Y - CropPenWidth, r.Width +  2 * CropPenWidth, r.Height + 2 * CropPenWidth);
                    
                    // The crop is copied in colour before the grey version covers the whole image,
                    // then drawn back in its place.
                    using (var clone = image.Clone(r, image.PixelFormat))
                    {
                        using (var grayImage = new Image<Gray, byte>(image))
                        {
                            g.DrawImage(grayImage.Bitmap, zeroPoint);
                        }

                        g.DrawImage(clone, r);
                    }

                    g.DrawImage(image, border, border, GraphicsUnit.Pixel);

                    g.DrawRectangle(yellowPen, result.Face);

                    g.DrawRectangle(result.NotFit ? redPen : greenPen, border);
                }
            }
        }
    }
}
