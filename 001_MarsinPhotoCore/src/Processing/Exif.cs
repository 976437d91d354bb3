namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Runtime.Serialization;

    public static class Exif
    {
        private const int XResolution = 0x011A;
        private const int YResolution = 0x011B;
        private const int ResolutionUnit = 0x0128;
        private const short Rational = 5;
        private const short Short = 3;
        private const short Inch = 2;

        /// <summary>
        /// Sets the bitmap's resolution (written by the encoder) and the EXIF resolution tags,
        /// updating those in the list or adding them to it.
        /// </summary>
        public static void SetImageResolution(Image image, List<PropertyItem> propertyItems, int dpi)
        {
            var bitmap = image as Bitmap;
            if (bitmap != null)
            {
                bitmap.SetResolution(dpi, dpi);
            }

            var perInch = BitConverter.GetBytes(dpi).Concat(BitConverter.GetBytes(1)).ToArray();
            SetItem(image, propertyItems, XResolution, Rational, perInch);
            SetItem(image, propertyItems, YResolution, Rational, perInch);
            SetItem(image, propertyItems, ResolutionUnit, Short, BitConverter.GetBytes(Inch));
        }

        private static void SetItem(Image image, List<PropertyItem> propertyItems, int id, short type, byte[] value)
        {
            var item = propertyItems.Find(p => p.Id == id);
            if (item == null)
            {
                // PropertyItem has no public constructor.
                item = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
                item.Id = id;
                propertyItems.Add(item);
            }

            item.Type = type;
            item.Len = value.Length;
            item.Value = value;
            image.SetPropertyItem(item);
        }
    }
}
