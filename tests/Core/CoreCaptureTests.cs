/*
 * Runs the capture pipeline end to end. Worker.ProcessCaptured reads a JPEG written to a temporary
 * folder, runs the added processors and hands the picture to a destination. The destination is
 * either FileCaptureDestination saving through ImageSaver, or the test class itself, which keeps a
 * copy in sent. CoreSettingsScope sets the Core settings to known values for each test and writes
 * the saved values back in Dispose. Tests in the "Core settings" collection never run at the same
 * time.
 */
namespace Mars.Tests.Core
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reactive.Concurrency;

    using Mars.Common.Exceptions;
    using Mars.Common.Options;
    using Mars.inPhoto.Core;
    using Mars.inPhoto.Core.CaptureDestinations;
    using Mars.inPhoto.Core.Options;
    using Mars.inPhoto.Core.Processing;
    using Mars.inPhoto.Core.Processors;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Protection;

    using Xunit;

    // Keeps the Core settings the tests change and puts them back; gives a temp folder.
    public abstract class CoreSettingsScope : IDisposable
    {
        /// <summary>
        /// These settings are read at construction and written back in Dispose. A setting a test
        /// changes but that is missing here stays changed after the test.
        /// </summary>
        private static readonly string[] Names =
            {
                "ImageFolder", "ImagePrefix", "ImageCounter", "UseImageCounter", "OverwriteExistingImage", "LimitImageSize",
                "ImageSizeLimit", "SeparateYear", "SeparateMonth", "SeparateDay", "FlattenDate", "AskBeforeSave",
                "EnableImageProcessing", "FaceTrackingSpeed", "SetImageResolution", "CloseOnCapture", "HideToTray"
            };

        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the values from before
        /// the constructor's changes.
        /// </summary>
        private readonly Dictionary<string, object> saved = Names.ToDictionary(n => n, n => Settings.Default[n]);

        /// <summary>
        /// A fresh folder under the temp path, deleted with its contents in Dispose.
        /// </summary>
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        protected CoreSettingsScope()
        {
            var s = Settings.Default;
            s.ImageFolder = this.Dir;
            s.ImagePrefix = "cap_";
            s.UseImageCounter = true;
            s.ImageCounter = 7;
            // With the counter at 7 and the prefix cap_, the tests expect the first saved file to
            // be named cap_0007.jpg.
            s.OverwriteExistingImage = s.LimitImageSize = s.AskBeforeSave = s.SetImageResolution = false;
            s.SeparateYear = s.SeparateMonth = s.SeparateDay = s.FlattenDate = false;
            s.EnableImageProcessing = false;
        }

        public virtual void Dispose()
        {
            foreach (var pair in this.saved)
            {
                Settings.Default[pair.Key] = pair.Value;
            }

            Settings.Default.Save();
            Directory.Delete(this.Dir, true);
        }
    }

    [Collection("Core settings")]
    public class CoreCaptureTests : CoreSettingsScope, ICaptureDestination
    {
        private readonly MessagingDouble messaging = new MessagingDouble();
        private readonly Worker worker = new Worker();
        private Bitmap sent;

        public CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            this.sent = new Bitmap(image);
            return CaptureResult.Success;
        }

        private string Shot(Bitmap picture)
        {
            var file = Path.Combine(this.Dir, Guid.NewGuid() + ".jpg");
            // The bitmap is disposed once written, so the pipeline can only read the picture from
            // the file.
            using (picture)
            {
                picture.Save(file, ImageFormat.Jpeg);
            }

            return file;
        }

        private FileCaptureDestination FileDestination()
        {
            // ImageSaver gets an options service with no pages, the recording messaging double and
            // an immediate scheduler, so scheduled work runs before Send returns.
            return new FileCaptureDestination(new ImageSaver(() => new OptionsService(new IOptionPage[0]), this.messaging, Scheduler.Immediate));
        }

        [Fact]
        public void CaptureToFileWritesJpegNamedFromOptionsAndAdvancesCounter()
        {
            Settings.Default.EnableImageProcessing = true;
            Settings.Default.SeparateYear = Settings.Default.SeparateMonth = Settings.Default.FlattenDate = true;

            var result = this.worker.ProcessCaptured(this.Shot(new Bitmap(64, 48)), this.FileDestination());

            // SeparateYear and SeparateMonth with FlattenDate give one yyyy-MM folder under
            // ImageFolder, and counter 7 gives cap_0007.jpg.
            var expected = Path.Combine(this.Dir, DateTime.Now.ToString("yyyy-MM"), "cap_0007.jpg");
            Assert.Equal(CaptureResult.Success, result);
            using (var saved = Image.FromFile(expected))
            {
                Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
            }

            // One successful save moves the counter from 7 to 8.
            Assert.Equal(8, Settings.Default.ImageCounter);
        }

        [Fact]
        public void ExistingFileGetsNewNameUnlessOverwrite()
        {
            var target = Path.Combine(this.Dir, "cap_0007.jpg");
            File.WriteAllText(target, "old");

            // The existing cap_0007.jpg is kept, and the new image gets the name cap_0007 (1).jpg
            // instead.
            this.FileDestination().Send(new Bitmap(8, 8), new PropertyItem[0]);
            Assert.True(File.Exists(Path.Combine(this.Dir, "cap_0007 (1).jpg")));
            Assert.Equal("old", File.ReadAllText(target));

            // The counter is set back to 7 so that the second save targets cap_0007.jpg again.
            Settings.Default.ImageCounter = 7;
            Settings.Default.OverwriteExistingImage = true;
            this.FileDestination().Send(new Bitmap(8, 8), new PropertyItem[0]);
            Assert.NotEqual("old", File.ReadAllText(target));
        }

        [Fact]
        public void TooLowSizeLimitSavesNothingAndSaysSo()
        {
            Settings.Default.LimitImageSize = true;
            Settings.Default.ImageSizeLimit = 1;
            // Seeded random colours compress badly, so the JPEG cannot meet a limit of 1. As a
            // result nothing is written, and the user is told that the limit is too low.
            var noise = new Bitmap(300, 300);
            var random = new Random(1);
            for (var i = 0; i < 300 * 300; i++)
            {
                noise.SetPixel(i % 300, i / 300, Color.FromArgb(random.Next(0x1000000) | unchecked((int)0xFF000000)));
            }

            this.FileDestination().Send(noise, new PropertyItem[0]);

            Assert.Equal(new[] { Resources.ImageSizeLimitTooLow }, this.messaging.Told);
            Assert.False(File.Exists(Path.Combine(this.Dir, "cap_0007.jpg")));
        }

        [Fact]
        public void DemoTextLandsOnTheSavedPictureOnly()
        {
            Bitmap source = null;
            this.worker.AddProcessor(new DemoTextProcessor { Text = "DEMO", Mode = ProcessorMode.CaptureOnly });
            // Spy, added after DemoTextProcessor, copies the context's Source. The assertions show
            // the text reached the sent picture but not that Source.
            this.worker.AddProcessor(new Spy(c => source = new Bitmap(c.Source)) { Mode = ProcessorMode.CaptureOnly });
            var white = new Bitmap(200, 100);
            using (var g = Graphics.FromImage(white))
            {
                g.Clear(Color.White);
            }

            this.worker.ProcessCaptured(this.Shot(white), this);

            // On the white picture, any pixel on the middle row whose red value is below 200
            // counts as drawn text.
            Func<Bitmap, bool> marked = b => Enumerable.Range(0, 200).Any(x => b.GetPixel(x, 50).R < 200);
            Assert.True(marked(this.sent));
            Assert.False(marked(source));
        }

        [Fact]
        public void RotationTurnsPreviewAndCapture()
        {
            // In IsParallel mode the rotation applies to both the live frame and the capture, so a
            // 40x20 picture comes out as 20x40 in both.
            this.worker.AddProcessor(new RotateProcessor { RotateFlip = Rotation.Rotate90, Mode = ProcessorMode.IsParallel });
            var preview = Size.Empty;
            this.worker.NextFrame += frame => preview = frame.Size;

            this.worker.CameraNextFrame(new Bitmap(40, 20));
            this.worker.ProcessCaptured(this.Shot(new Bitmap(40, 20)), this);

            Assert.Equal(new Size(20, 40), preview);
            Assert.Equal(new Size(20, 40), this.sent.Size);
        }

        [Fact]
        public void ClipboardHoldsThePictureAfterTheCallerDisposesIt()
        {
            using (var picture = new Bitmap(30, 20))
            {
                new ClipboardCaptureDestination(Scheduler.Immediate).Send(picture, new PropertyItem[0]);
            }

            // a paste serializes the image the clipboard kept: it must not be the disposed one
            Assert.True(System.Windows.Forms.Clipboard.ContainsImage());
            System.Windows.Forms.Clipboard.GetData(System.Windows.Forms.DataFormats.Bitmap);
        }

        [Fact]
        public void UnreadableCaptureFailsAndDemoCheckThrows()
        {
            // A missing file gives Failed rather than an exception. With no dongle found, demo
            // mode is on and the strict check throws MarsException.
            Assert.Equal(CaptureResult.Failed, this.worker.ProcessCaptured(Path.Combine(this.Dir, "none.jpg"), this));
            Assert.True(ProtectionStatus.DemoMode);
            Assert.Throws<MarsException>(() => GuardantCheck.HandleStrict());
        }

        private class Spy : ProcessorBase
        {
            private readonly Action<ProcessorContext> action;

            public Spy(Action<ProcessorContext> action)
            {
                this.action = action;
            }

            /// <summary>
            /// Only hands the context to the given action, which lets a test look at the picture
            /// partway through the pipeline.
            /// </summary>
            public override void Process(ProcessorContext context)
            {
                this.action(context);
            }
        }
    }
}
