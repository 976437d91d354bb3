/*
 * Marks badly exposed pixels on the preview, painting those darker than the low threshold one
 * colour and those brighter than the high threshold another, and leaving the rest. With face
 * detection on, it runs only when a face was found and only inside the face or crop rectangle.
 */
namespace Mars.inPhoto.Core.Processors
{
    using System.Drawing;

    using Mars.inPhoto.Core.Processing;
    using Mars.inPhoto.Core.Properties;

    public class ExposureControlProcessor : ProcessorBase
    {
        /// <summary>
        /// Thresholds and colours are read from settings once, when the type is first used.
        /// Dividing by 255 puts them on the 0 to 1 scale of Color.GetBrightness, so a setting of 51
        /// gives 0.2. MaxLightnessValue is a constant, so it is already set when these initialisers
        /// run.
        /// </summary>
        private static readonly float minLightness = Settings.Default.ZebraMinLightness / MaxLightnessValue;

        private static readonly Color underExpositionColor = Settings.Default.ZebraUnderExpositionColor;

        private static readonly float maxLightness = Settings.Default.ZebraMaxLightness / MaxLightnessValue;

        private static readonly Color overExpositionColor = Settings.Default.ZebraOverExpositionColor;

        private const float MaxLightnessValue = 255f;

        public override void Process(ProcessorContext context)
        {
            var result = context.FaceDetectionResult;

            if (Settings.Default.EnableFaceDetection && !result.IsFaceDetected)
            {
                return;
            }

            var preview = context.Preview;
            var rect = GetClipRect(result, preview);

            for (var x = rect.Left; x < rect.Right; x++)
            {
                for (var y = rect.Top; y < rect.Bottom; y++)
                {
                    var pixel = preview.GetPixel(x, y);
                    var b = pixel.GetBrightness();

                    if (b < minLightness)
                    {
                        preview.SetPixel(x, y, underExpositionColor);
                    }
                    else if (b > maxLightness)
                    {
                        preview.SetPixel(x, y, overExpositionColor);
                    }
                }
            }
        }

        private static Rectangle GetClipRect(FaceDetectionResult result, Bitmap preview)
        {
            if (Settings.Default.EnableFaceDetection)
            {
                return Settings.Default.ZebraClipToFaceRect ? result.Face : result.Crop;
            }
            
            return new Rectangle(Point.Empty, preview.Size);
        }
    }
}
