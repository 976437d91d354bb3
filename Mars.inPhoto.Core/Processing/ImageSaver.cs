/*
 * Saves a captured image as a JPEG. The image is first compressed, tagged and written to a
 * temporary file. A target name is then built from the settings and, when asked for, confirmed in
 * a save dialog run on the UI scheduler, and finally the temporary file is moved there. TempImage
 * keeps any error from writing and Move rethrows it, so write failures surface inside Save's try
 * block. CheckPath must pass first, and a missing target folder is created, with any failure
 * wrapped in CreateDirException.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Windows.Forms;

    using Mars.Common.Exceptions;
    using Mars.Common.Options;
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Options;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Services;

    internal partial class ImageSaver : IImageSaver
    {
        /// <summary>
        /// Called on every save to get a fresh options service for the path check.
        /// </summary>
        private readonly Func<IOptionsService> optionsServiceFactory;
        private readonly IMessagingService messaging;
        private readonly IScheduler uiScheduler;

        public ImageSaver(Func<IOptionsService> optionsServiceFactory, IMessagingService messaging, IScheduler uiScheduler)
        {
            this.optionsServiceFactory = optionsServiceFactory;
            this.messaging = messaging;
            this.uiScheduler = uiScheduler;
        }

        public void Save(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            // Nothing is written, not even the temporary file, when the path check gives up.
            if (!this.CheckPath())
            {
                return;
            }

            // The temporary file name comes from Path.GetTempFileName, which creates the empty
            // file at once; the image is written into it before any dialog, so the dialog only
            // decides where it ends up.
            var tempImage = new TempImage();
            tempImage.Save(image, propertyItems);

            var fileName = FileNameGenerator.Generate(ImageFormat.Jpeg);

            // An empty folder setting falls back to the user's Pictures folder.
            var dir = Settings.Default.ImageFolder;

            if (string.IsNullOrEmpty(dir))
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            if (!Directory.Exists(dir))
            {
                SafeCreateDirectory(dir);
            }

            var fullFileName = Path.Combine(dir, fileName);

            // The generator may change the name depending on the overwrite setting, so folder and
            // name are split again from its result before the dialog uses them.
            fullFileName = FileNameGenerator.GetNewFileName(fullFileName, Settings.Default.OverwriteExistingImage);

            dir = Path.GetDirectoryName(fullFileName);
            fileName = Path.GetFileName(fullFileName);

            if (Settings.Default.AskBeforeSave)
            {
                if (!Directory.Exists(dir))
                {
                    SafeCreateDirectory(dir);
                }

                // The closure assigns fullFileName only when the user presses OK, so a cancelled
                // dialog leaves the generated name untouched.
                Func<bool> showSaveDialog =
                    () =>
                    {
                        using (var saveFileDialog = new SaveFileDialog())
                        {
                            saveFileDialog.InitialDirectory = dir;
                            saveFileDialog.FileName = fileName;
                            saveFileDialog.OverwritePrompt = true;
                            saveFileDialog.CheckPathExists = true;
                            saveFileDialog.DefaultExt = "jpg";
                            saveFileDialog.Filter = "*.jpg|*.jpg";
                            
                            var result = saveFileDialog.ShowDialog() == DialogResult.OK;

                            if (result)
                            {
                                fullFileName = saveFileDialog.FileName;
                            }

                            return result;
                        }
                    };

                // Runs the dialog on the UI scheduler and blocks until it returns the user's
                // choice.
                var confirmed = Observable.Start(showSaveDialog, this.uiScheduler).First();

                if (!confirmed)
                {
                    // On cancel the temp file is released here; after a move, below it.
                    tempImage.Dispose();
                    return;
                }
            }

            // The dialog may point to another folder, so the directory is taken again from the
            // final name and created if missing.
            dir = Path.GetDirectoryName(fullFileName);

            if (!Directory.Exists(dir))
            {
                SafeCreateDirectory(dir);
            }

            try
            {
                // An ArgumentOutOfRangeException, whether stored while writing the temporary file
                // or raised by Move, is shown as a too-low size limit; other exceptions propagate
                // after the temporary file is disposed.
                tempImage.Move(fullFileName);
            }
            catch (ArgumentOutOfRangeException)
            {
                this.messaging.Error(Resources.ImageSizeLimitTooLow);
            }
            finally
            {
                tempImage.Dispose();
            }
        }

        /// <summary>
        /// Wraps any failure of Directory.CreateDirectory in CreateDirException, which carries the
        /// path and the original exception.
        /// </summary>
        private static void SafeCreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                throw CreateDirException.Create(path, ex);
            }
        }

        /// <summary>
        /// Shows the options dialog, limited to the file options page, until the folder has no
        /// invalid path characters and the prefix no invalid file name characters; returns false as
        /// soon as Show returns false.
        /// </summary>
        private bool CheckPath()
        {
            var optionsService = this.optionsServiceFactory();
            optionsService.OnlyPages(page => page is FileOptionsPage);

            while (Settings.Default.ImageFolder.IndexOfAny(Path.GetInvalidPathChars()) >= 0
                   || Settings.Default.ImagePrefix.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                if (!optionsService.Show())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses adaptive compression when a size limit is on and fixed compression otherwise.
        /// The limit setting is multiplied by 1024, so a setting of 300 becomes 307200, passed
        /// along with the maximum and normal compression.
        /// </summary>
        private static IImageCompressionStrategy GetCompressionStrategy()
        {
            IImageCompressionStrategy strategy;
            if (Settings.Default.LimitImageSize)
            {
                var limit = Settings.Default.ImageSizeLimit * 1024;
                strategy = new AdaptiveImageCompressionStrategy(Settings.Default.MaxImageCompression, Settings.Default.ImageCompression, limit);
            }
            else
            {
                strategy = new ConstImageCompressionStrategy(Settings.Default.ImageCompression);
            }

            return strategy;
        }

        /// <summary>
        /// The constructor is private, so instances come only from Create, which formats the
        /// SaveFileError resource with the path.
        /// </summary>
        internal class CreateDirException : MarsException
        {
            private CreateDirException(string message, Exception inner) : base(message, inner)
            {
            }

            public static CreateDirException Create(string path, Exception inner)
            {
                var message = string.Format(Resources.SaveFileError, path);
                return new CreateDirException(message, inner);
            }
        }

        private partial class TempImage : Disposable
        {
            private readonly string tempFileName;
            /// <summary>
            /// Holds an exception caught in Save so that Move can throw it later.
            /// </summary>
            private Exception error;

            public TempImage() : this(Path.GetTempFileName())
            {
            }

            /// <summary>
            /// Compresses the image, copies the property items onto it, optionally sets its
            /// resolution, writes it with the strategy's encoder, then sets the file resolution,
            /// passing 0 when the setting is off. Any exception is stored in error rather than
            /// thrown.
            /// </summary>
            public void Save(Image image, IEnumerable<PropertyItem> properties)
            {
                var strategy = GetCompressionStrategy();

                try
                {
                    strategy.Execute(image);

                    // Materialised once so the same list goes to the image and to the resolution
                    // update.
                    var propertyItems = properties.ToList();
                    propertyItems.ForEach(image.SetPropertyItem);

                    if (Settings.Default.SetImageResolution)
                    {
                        Exif.SetImageResolution(image, propertyItems, Settings.Default.ImageResolution);
                    }

                    image.Save(this.tempFileName, strategy.Encoder, strategy.EncoderParams);
                    Exif.SetFileResolution(this.tempFileName, Settings.Default.SetImageResolution ? Settings.Default.ImageResolution : 0);
                }
                catch (Exception e)
                {
                    this.error = e;
                }
            }

            public void Move(string fileName)
            {
                if (this.error != null)
                {
                    throw this.error;
                }

                // File.Move fails when the target exists, so an existing file is removed first; by
                // now the dialog's overwrite prompt or the overwrite setting has allowed it.
                if (File.Exists(fileName))
                {
                    IOUtils.TryDeleteFile(fileName);
                }

                File.Move(this.tempFileName, fileName);
            }
        }
    }
}
