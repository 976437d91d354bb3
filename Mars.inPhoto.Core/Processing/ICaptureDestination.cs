namespace Mars.inPhoto.Core.Processing
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Where a processed capture goes: a file, the clipboard or the TWAIN data source.
    /// </summary>
    public interface ICaptureDestination
    {
        CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems);
    }
}
