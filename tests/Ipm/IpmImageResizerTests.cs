/*
 * Resizing 300×200 to width 150 keeps the ratio at height 100. A request for 101 is met exactly,
 * as it is only one pixel above 100. A request for 102 falls back to 100.
 */
namespace Mars.Tests.Ipm
{
    using System.Drawing;
    using Emgu.CV;
    using Emgu.CV.Structure;
    using ImageProcessorModule;
    using Xunit;

    public class IpmImageResizerTests
    {
        [Fact]
        public void GivesBackOnlyTheOnePixelThatRoundingLeavesShort()
        {
            using (var bitmap = new Bitmap(300, 200))
            using (var image = new Image<Bgr, byte>(bitmap))
            using (var oneShort = new ImageResizer().Resize(image, new Size(150, 101)))
            using (var twoShort = new ImageResizer().Resize(image, new Size(150, 102)))
            {
                Assert.Equal(new Size(150, 101), oneShort.Size);
                Assert.Equal(new Size(150, 100), twoShort.Size);
            }
        }
    }
}
