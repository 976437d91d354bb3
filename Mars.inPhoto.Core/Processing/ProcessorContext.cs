/*
 * Carries one frame through the processors: source bitmap, preview to draw on, face result and
 * property items; the result starts as an empty, non-null object.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System.Drawing;
    using System.Drawing.Imaging;

    using Mars.inPhoto.Core.Processors;

    public class ProcessorContext
    {
        public Bitmap Source { get; internal set; }

        public Bitmap Preview { get; set; }

        public FaceDetectionResult FaceDetectionResult { get; set; }

        public PropertyItem[] PropertyItems { get; internal set; }

        public ProcessorContext()
        {
            this.FaceDetectionResult = new FaceDetectionResult();
        }
    }
}
