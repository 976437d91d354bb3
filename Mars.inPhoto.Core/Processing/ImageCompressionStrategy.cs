/*
 * Supplies JPEG encoder settings for saving captures. The constant strategy fixes quality as 100
 * minus the compression. The adaptive one searches for a compression at which the encoded size
 * fits a byte limit. Callers run Execute on the image first and then read Encoder and
 * EncoderParams, which Execute may have replaced.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Chooses the JPEG encoder parameters for an image. Execute runs before the image is saved.
    /// </summary>
    public interface IImageCompressionStrategy
    {
        ImageCodecInfo Encoder { get; }

        EncoderParameters EncoderParams { get; }

        void Execute(Image image);
    }

    /// <summary>
    /// JPEG quality 100 - compression, e.g. compression 10 gives quality 90.
    /// </summary>
    public class ConstImageCompressionStrategy : IImageCompressionStrategy
    {
        /// <summary>
        /// Looked up once from the installed GDI+ encoders; if none is JPEG, First throws and the
        /// type fails to initialize.
        /// </summary>
        private static readonly ImageCodecInfo jpegEncoder =
            ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);

        public ConstImageCompressionStrategy(int compression)
        {
            this.EncoderParams = Quality(compression);
        }

        public ImageCodecInfo Encoder
        {
            get { return jpegEncoder; }
        }

        public EncoderParameters EncoderParams { get; protected set; }

        public virtual void Execute(Image image)
        {
        }

        protected static EncoderParameters Quality(int compression)
        {
            var parameters = new EncoderParameters(1);
            // Passes compression through unchecked, so it is expected in 0..100.
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L - compression);
            return parameters;
        }
    }

    /// <summary>
    /// Raises the compression from start in steps until the JPEG fits in limitBytes. Throws
    /// ArgumentOutOfRangeException when it does not fit even at maxCompression.
    /// </summary>
    public class AdaptiveImageCompressionStrategy : ConstImageCompressionStrategy
    {
        private const int Step = 5;

        private readonly int maxCompression;
        private readonly int startCompression;
        private readonly long limitBytes;

        public AdaptiveImageCompressionStrategy(int maxCompression, int startCompression, long limitBytes)
            : base(startCompression)
        {
            this.maxCompression = maxCompression;
            this.startCompression = startCompression;
            this.limitBytes = limitBytes;
        }

        public override void Execute(Image image)
        {
            // For example, start 10 and max 22 try 10, 15, 20 and then 22. Math.Min makes the last
            // try land exactly on the maximum.
            for (var compression = this.startCompression; ; compression = Math.Min(compression + Step, this.maxCompression))
            {
                this.EncoderParams = Quality(compression);
                using (var stream = new MemoryStream())
                {
                    // Each try encodes the whole image to memory only to measure its size. The
                    // EncoderParams of the try that fits stay set for the real save.
                    image.Save(stream, this.Encoder, this.EncoderParams);
                    if (stream.Length <= this.limitBytes)
                    {
                        return;
                    }
                }

                // Checked after the try, so maxCompression itself is tried once before giving up.
                // When start is already above max, the first try is the only one.
                if (compression >= this.maxCompression)
                {
                    throw new ArgumentOutOfRangeException("limitBytes", this.limitBytes, "The image does not fit in the size limit.");
                }
            }
        }
    }
}
