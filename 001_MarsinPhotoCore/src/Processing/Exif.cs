namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;

    public static class Exif
    {
        private const int XResolution = 0x011A;
        private const int YResolution = 0x011B;

        /// <summary>
        /// The encoder writes the bitmap's resolution; the camera's EXIF resolution tags follow it.
        /// </summary>
        public static void SetImageResolution(Image image, List<PropertyItem> propertyItems, int dpi)
        {
            ((Bitmap)image).SetResolution(dpi, dpi);

            var perInch = BitConverter.GetBytes(dpi).Concat(BitConverter.GetBytes(1)).ToArray();
            foreach (var item in propertyItems.Where(p => p.Id == XResolution || p.Id == YResolution))
            {
                item.Value = perInch;
                image.SetPropertyItem(item);
            }
        }
    }
}
