/*
 * Writes a processed image together with its EXIF property items.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;

    using Mars.Common;

    public interface IImageSaver : IService
    {
        void Save(Image image, IEnumerable<PropertyItem> propertyItems);
    }
}
