/*
 * Sends a captured image to disk through an injected IImageSaver and turns the outcome into a
 * CaptureResult.
 */
namespace Mars.inPhoto.Core.CaptureDestinations
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;

    using Mars.Common;
    using Mars.Common.Logging;
    using Mars.inPhoto.Core.Processing;

    public class FileCaptureDestination : ICaptureDestination, IService
    {
        private readonly IImageSaver imageSaver;

        public FileCaptureDestination(IImageSaver imageSaver)
        {
            this.imageSaver = imageSaver;
        }

        /// <summary>
        /// The saver shows its own messages; anything it throws fails the capture.
        /// </summary>
        public CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            try
            {
                this.imageSaver.Save(image, propertyItems);
                return CaptureResult.Success;
            }
            catch (Exception ex)
            {
                // The full exception, stack trace included, goes to the log; the caller sees only
                // Failed.
                Log.Error(ex.ToString());
                return CaptureResult.Failed;
            }
        }
    }
}
