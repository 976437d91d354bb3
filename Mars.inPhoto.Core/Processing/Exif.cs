/*
 * Sets image resolution in two places. In memory, it writes the bitmap and its EXIF resolution
 * items before encoding. On disk, it patches the density fields of an already written JFIF file.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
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

            // Builds the EXIF rational as numerator dpi over denominator 1, each a 32-bit value;
            // 300 dpi gives 300/1.
            var perInch = BitConverter.GetBytes(dpi).Concat(BitConverter.GetBytes(1)).ToArray();
            foreach (var item in propertyItems.Where(p => p.Id == XResolution || p.Id == YResolution))
            {
                item.Value = perInch;
                image.SetPropertyItem(item);
            }
        }

        /// <summary>
        /// libgdiplus writes no density into the JFIF header; puts a positive dpi there.
        /// </summary>
        public static void SetFileResolution(string file, int dpi)
        {
            using (var stream = File.Open(file, FileMode.Open, FileAccess.ReadWrite))
            {
                var header = new byte[18];
                // Leaves the file untouched when dpi is not positive, the file is shorter than 18
                // bytes, or the first segment is not APP0 with 'J' at byte 6.
                if (dpi <= 0 || stream.Read(header, 0, 18) < 18 || header[3] != 0xE0 || header[6] != (byte)'J')
                {
                    return;
                }

                stream.Position = 13;
                // Writes units 1 (dots per inch) at byte 13, then X and Y density as big-endian
                // 16-bit values; 300 dpi writes 01 01 2C 01 2C.
                stream.Write(new[] { (byte)1, (byte)(dpi >> 8), (byte)dpi, (byte)(dpi >> 8), (byte)dpi }, 0, 5);
            }
        }
    }
}
