using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Mars.Common.Tools;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using ImageProcessorModule.Properties;

namespace ImageProcessorModule
{
    /// <summary>
    /// Finds the faces in a frame and gives the crop that the settings make around the largest
    /// one. Process turns the frame into the finished picture.
    /// </summary>
    public class ImageProcessor : IDisposable
    {
        /// <summary>
        /// Faces are searched on a copy whose longest side is at most this, so large captures
        /// stay fast.
        /// </summary>
        private const int DetectionSize = 320;

        private static readonly Lazy<CascadeClassifier> cascade = new Lazy<CascadeClassifier>(() => new CascadeClassifier(
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(ImageProcessor).Assembly.CodeBase).LocalPath), "haarcascade_frontalface_default.xml")));

        private static readonly object syncRoot = new object();
        private static Bitmap lastFrame;
        private static bool lockedMode;

        private readonly Image<Bgr, byte> image;

        public ImageProcessor(Bitmap frame, Rectangle defaultFaceRect)
        {
            image = new Image<Bgr, byte>(frame);

            var factor = Math.Min(1.0, (double)DetectionSize / Math.Max(frame.Width, frame.Height));
            using (var small = image.Resize((int)(frame.Width * factor), (int)(frame.Height * factor), INTER.CV_INTER_LINEAR))
            using (var grey = new Image<Gray, byte>(small.Bitmap))
            {
                RawRectangles = cascade.Value.DetectMultiScale(grey, 1.1, 3, Size.Empty)
                    .Select(r => new Rectangle((int)(r.X / factor), (int)(r.Y / factor), (int)(r.Width / factor), (int)(r.Height / factor)))
                    .ToList();

                lock (syncRoot)
                {
                    if (lastFrame != null) lastFrame.Dispose();
                    lastFrame = new Bitmap(small.Bitmap);
                }
            }

            FaceRectangle = RawRectangles.Count > 0
                ? RawRectangles.OrderByDescending(r => r.Width * r.Height).First()
                : defaultFaceRect;
        }

        /// <summary>
        /// Raised when LockedMode is set, so an open settings window follows it.
        /// </summary>
        internal static event EventHandler LockedModeChanged;

        /// <summary>
        /// Makes the settings window read-only.
        /// </summary>
        public static bool LockedMode
        {
            get { return lockedMode; }
            set
            {
                lockedMode = value;
                if (LockedModeChanged != null) LockedModeChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A copy of the last frame searched, at detection size, or null before the first one.
        /// </summary>
        internal static Bitmap LastFrame
        {
            get
            {
                lock (syncRoot)
                {
                    return lastFrame == null ? null : new Bitmap(lastFrame);
                }
            }
        }

        public List<Rectangle> RawRectangles { get; private set; }

        /// <summary>
        /// The largest face, or the default rectangle given to the constructor when none was found.
        /// </summary>
        public Rectangle FaceRectangle { get; private set; }

        /// <summary>
        /// The crop around FaceRectangle, cut to the frame.
        /// </summary>
        public Rectangle CropRectangle
        {
            get { return Rectangle.Intersect(Crop(), new Rectangle(Point.Empty, image.Size)); }
        }

        /// <summary>
        /// True when the crop leaves the frame.
        /// </summary>
        public bool NotFit
        {
            get { return Crop() != CropRectangle; }
        }

        /// <summary>
        /// Opens the processing settings window, or brings the open one forward.
        /// </summary>
        public static void Configure()
        {
            var form = Application.OpenForms.OfType<ImageProcessorForm>().FirstOrDefault();
            if (form == null)
            {
                new ImageProcessorForm().Show();
            }
            else
            {
                form.Activate();
            }
        }

        /// <summary>
        /// The frame cropped (when ApplyCropSettings and a face was found), colour-corrected,
        /// resized to ResultSize (when ResizingEnabled; larger only when EnlargeEnabled) and with
        /// rounded corners (FrameEffect 1), as a new bitmap.
        /// </summary>
        public Bitmap Process()
        {
            var settings = Settings.Default;
            var area = settings.ApplyCropSettings && RawRectangles.Count > 0 ? CropRectangle : new Rectangle(Point.Empty, image.Size);
            var result = image.Bitmap.Clone(area, PixelFormat.Format32bppArgb);

            AdjustColours(result, settings);

            if (settings.ResizingEnabled && (settings.EnlargeEnabled || !result.Size.FitsIn(settings.ResultSize)))
            {
                using (var source = new Image<Bgr, byte>(result))
                using (var resized = new ImageResizer().Resize(source, settings.ResultSize))
                {
                    result.Dispose();
                    result = new Bitmap(resized.Bitmap);
                }
            }

            if (settings.FrameEffect == 1)
            {
                RoundCorners(result, (int)settings.RoundedCornerRad, settings.RoundedCornerBackground);
            }

            return result;
        }

        public void Dispose()
        {
            image.Dispose();
        }

        /// <summary>
        /// The face takes ZoomV2 percent of the crop's height, the width follows
        /// WidthRatio:HeightRatio, and the face centre sits HorizontalOffsetV2 / VerticalOffsetV2
        /// percent into the crop from its left / top side.
        /// </summary>
        private Rectangle Crop()
        {
            var settings = Settings.Default;
            var height = FaceRectangle.Height * 100.0 / settings.ZoomV2;
            var width = height * (double)settings.WidthRatio / (double)settings.HeightRatio;
            var x = FaceRectangle.X + FaceRectangle.Width / 2.0 - width * settings.HorizontalOffsetV2 / 100;
            var y = FaceRectangle.Y + FaceRectangle.Height / 2.0 - height * settings.VerticalOffsetV2 / 100;
            return new Rectangle((int)Math.Round(x), (int)Math.Round(y), (int)Math.Round(width), (int)Math.Round(height));
        }

        /// <summary>
        /// Sharpness (0..10) sharpens each channel against its four neighbours; then Brightness and
        /// Contrast (-100..100) and Gamma go through one table.
        /// </summary>
        private static void AdjustColours(Bitmap bitmap, Settings settings)
        {
            var table = new byte[256];
            for (var v = 0; v < 256; v++)
            {
                var x = (v - 128) * (100 + settings.Contrast) / 100.0 + 128 + settings.Brightness * 2.55;
                x = 255 * Math.Pow(Math.Max(0, Math.Min(255, x)) / 255, 1 / settings.Gamma);
                table[v] = (byte)Math.Round(Math.Min(255, x));
            }

            var amount = settings.Sharpness / 10.0;
            int w = bitmap.Width, h = bitmap.Height;
            var data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var pixels = new int[w * h];
            var result = new int[pixels.Length];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);

            for (var i = 0; i < pixels.Length; i++)
            {
                var p = pixels[i];
                var inner = amount > 0 && i % w > 0 && i % w < w - 1 && i >= w && i < pixels.Length - w;
                var colour = p & unchecked((int)0xFF000000);
                for (var shift = 0; shift < 24; shift += 8)
                {
                    double v = (p >> shift) & 0xFF;
                    if (inner)
                    {
                        v += amount * (4 * v - ((pixels[i - 1] >> shift) & 0xFF) - ((pixels[i + 1] >> shift) & 0xFF)
                            - ((pixels[i - w] >> shift) & 0xFF) - ((pixels[i + w] >> shift) & 0xFF));
                    }

                    colour |= table[(int)Math.Max(0, Math.Min(255, v))] << shift;
                }

                result[i] = colour;
            }

            Marshal.Copy(result, 0, data.Scan0, result.Length);
            bitmap.UnlockBits(data);
        }

        private static void RoundCorners(Bitmap bitmap, int radius, Color background)
        {
            int w = bitmap.Width, h = bitmap.Height, d = Math.Min(2 * radius, Math.Min(w, h));
            using (var g = Graphics.FromImage(bitmap))
            using (var path = new GraphicsPath())
            using (var brush = new SolidBrush(background))
            using (var corners = new Region(new Rectangle(0, 0, w, h)))
            {
                path.AddArc(0, 0, d, d, 180, 90);
                path.AddArc(w - d, 0, d, d, 270, 90);
                path.AddArc(w - d, h - d, d, d, 0, 90);
                path.AddArc(0, h - d, d, d, 90, 90);
                path.CloseFigure();
                corners.Exclude(path);
                g.FillRegion(brush, corners);
            }
        }
    }
}
