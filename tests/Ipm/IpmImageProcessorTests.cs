/*
 * Tests ImageProcessor's face detection, crop geometry and output against face.jpg, read from the
 * Ipm folder under the application base directory. The tests write Settings.Default directly.
 * xUnit makes and disposes one instance per test, so Dispose reloads the settings after each test
 * and no change leaks into the next. NoFace is passed as the second constructor argument and comes
 * back as FaceRectangle when nothing is found.
 */
namespace Mars.Tests.Ipm
{
    using System;
    using System.Drawing;
    using System.IO;
    using ImageProcessorModule;
    using ImageProcessorModule.Properties;
    using Xunit;

    [Collection("Ipm settings")]
    public class IpmImageProcessorTests : IDisposable
    {
        /// <summary>
        /// A 1×1 rectangle at (1,1), easy to tell apart from any detected face.
        /// </summary>
        private static readonly Rectangle NoFace = new Rectangle(1, 1, 1, 1);

        public void Dispose()
        {
            Settings.Default.Reload();
        }

        internal static Bitmap Face()
        {
            return new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ipm", "face.jpg"));
        }

        [Fact]
        public void FindsTheFaceInFaceJpgAndNoneInABlankPicture()
        {
            using (var frame = Face())
            using (var processor = new ImageProcessor(frame, NoFace))
            {
                // The face must lie within x 70–140 and y 10–90.
                Assert.True(new Rectangle(70, 10, 70, 80).Contains(processor.FaceRectangle));
            }

            using (var blank = new Bitmap(240, 240))
            using (var processor = new ImageProcessor(blank, NoFace))
            {
                Assert.Empty(processor.RawRectangles);
                // With no detection, the rectangle passed in is what FaceRectangle returns.
                Assert.Equal(NoFace, processor.FaceRectangle);
            }
        }

        [Fact]
        public void CropFollowsRatioAndOffsetsAndNotFitFlipsWhenItLeavesTheFrame()
        {
            var settings = Settings.Default;
            settings.ZoomV2 = 50;
            settings.WidthRatio = 1;
            settings.HeightRatio = 2;
            settings.HorizontalOffsetV2 = 25;
            settings.VerticalOffsetV2 = 50;

            using (var frame = Face())
            using (var processor = new ImageProcessor(frame, NoFace))
            {
                var face = processor.FaceRectangle;
                var crop = processor.CropRectangle;
                Assert.False(processor.NotFit);
                // With a 1:2 ratio and zoom 50, a face h pixels high gives a crop h wide and 2h
                // high.
                Assert.Equal(2 * face.Height, crop.Height);
                Assert.Equal(face.Height, crop.Width);
                // A horizontal offset of 25 puts the face centre a quarter of the crop width from
                // its left edge. A vertical offset of 50 centres it. A tolerance of ±1 px allows
                // for rounding.
                Assert.InRange(crop.X + crop.Width / 4.0 - (face.X + face.Width / 2.0), -1, 1);
                Assert.InRange(crop.Y + crop.Height / 2.0 - (face.Y + face.Height / 2.0), -1, 1);

                // The same processor is read again after the change, so NotFit and CropRectangle
                // follow the current settings. At zoom 10 the crop no longer fits, and it is kept
                // inside the 240×240 frame.
                settings.ZoomV2 = 10;
                Assert.True(processor.NotFit);
                Assert.True(new Rectangle(0, 0, 240, 240).Contains(processor.CropRectangle));
            }
        }

        [Fact]
        public void ProcessCropsCorrectsResizesAndRoundsCorners()
        {
            var settings = Settings.Default;
            settings.ApplyCropSettings = true;
            settings.WidthRatio = 3;
            settings.HeightRatio = 4;
            settings.Brightness = 100;
            settings.ResizingEnabled = true;
            settings.ResultSize = new Size(60, 80);
            settings.FrameEffect = 1;
            settings.RoundedCornerBackground = Color.Red;

            using (var frame = Face())
            using (var processor = new ImageProcessor(frame, NoFace))
            {
                using (var result = processor.Process())
                {
                    Assert.Equal(new Size(60, 80), result.Size);
                    // Brightness 100 turns the centre white, and with FrameEffect 1 the corner
                    // outside the rounding takes the red background.
                    Assert.Equal(Color.White.ToArgb(), result.GetPixel(30, 40).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), result.GetPixel(0, 0).ToArgb());
                }

                // A target larger than the crop is not upscaled, so the result keeps the crop's
                // size.
                settings.ResultSize = new Size(1000, 1000);
                using (var result = processor.Process())
                {
                    Assert.Equal(processor.CropRectangle.Size, result.Size);
                }
            }
        }
    }
}
