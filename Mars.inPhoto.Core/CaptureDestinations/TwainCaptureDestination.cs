namespace Mars.inPhoto.Core.CaptureDestinations
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    using Mars.Common;
    using Mars.inPhoto.Core.Processing;
    using Mars.inPhoto.Core.Twain;

    public class TwainCaptureDestination : ICaptureDestination, IService
    {
        /// <summary>
        /// Writes the picture where the data source reads it (BMP or JPEG by the file's
        /// extension), then signals that it is ready.
        /// </summary>
        public CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            var file = TwainMessenger.ImageFile;
            var isBmp = string.Equals(Path.GetExtension(file), ".bmp", StringComparison.OrdinalIgnoreCase);
            image.Save(file, isBmp ? ImageFormat.Bmp : ImageFormat.Jpeg);

            TwainMessenger.Instance.NotifyImageReady();
            return CaptureResult.Success;
        }
    }
}
