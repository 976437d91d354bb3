/*
 * Holds one face detection outcome: whether a face was found, the face and crop rectangles,
 * whether the crop did not fit, and the raw rectangles.
 */
namespace Mars.inPhoto.Core.Processors
{
    using System.Collections.Generic;
    using System.Drawing;

    public class FaceDetectionResult
    {
        internal bool NotFit { get; set; }

        public bool IsFaceDetected { get; set; }

        public Rectangle Crop { get; set; }

        public Rectangle Face { get; set; }

        public List<Rectangle> RawRectangles { get; set; }

        /// <summary>
        /// Copies every property except RawRectangles, which stays null on the copy.
        /// </summary>
        public FaceDetectionResult Clone()
        {
            return new FaceDetectionResult
                       {
                           NotFit = this.NotFit,
                           IsFaceDetected = this.IsFaceDetected,
                           Crop = this.Crop,
                           Face = this.Face
                       };
        }
    }
}
