/*
 * Runs the registered processors over live frames and captured images. CameraNextFrame passes each
 * frame through every enabled processor not limited to captures and raises NextFrame with the
 * drawn copy. ProcessCaptured loads a file and runs the parallel processors, then the optional
 * ImageProcessor step, then the capture-only processors, and hands the result to a destination.
 * Processor access happens under one lock, which SyncRoot exposes.
 */
namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;

    using ImageProcessorModule;

    using Mars.Common.Logging;
    using Mars.inPhoto.Core.Properties;

    public class Worker
    {
        private readonly object syncRoot = new object();
        private readonly List<ProcessorBase> processors = new List<ProcessorBase>();

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action<Bitmap> NextFrame = frame => { };

        public object SyncRoot
        {
            get { return this.syncRoot; }
        }

        public void AddProcessor(ProcessorBase processor)
        {
            lock (this.syncRoot)
            {
                this.processors.Add(processor);
            }
        }

        public void CameraPlayingStarted()
        {
            lock (this.syncRoot)
            {
                this.processors.ForEach(p => p.CameraPlayingStarted());
            }
        }

        /// <summary>
        /// The frame stays the camera's; NextFrame gets the copy the processors drew on.
        /// </summary>
        public void CameraNextFrame(Bitmap frame)
        {
            // Processors draw on Preview, a clone, while Source stays the untouched frame.
            var context = new ProcessorContext { Source = frame, Preview = (Bitmap)frame.Clone() };
            try
            {
                this.Run(context, mode => mode != ProcessorMode.CaptureOnly);
                // Handlers get the preview only for the length of this call. It is disposed right
                // afterwards, so a handler that keeps it must clone it.
                this.NextFrame(context.Preview);
            }
            finally
            {
                context.Preview.Dispose();
            }
        }

        /// <summary>
        /// Sends the copy the processors drew on (demo text, rotation); the file is left alone.
        /// </summary>
        public CaptureResult ProcessCaptured(string file, ICaptureDestination destination)
        {
            var context = new ProcessorContext();
            Bitmap picture = null;
            try
            {
                using (var stream = File.OpenRead(file))
                using (var image = Image.FromStream(stream))
                {
                    // Copying into a new Bitmap detaches the pixels from the stream, which closes
                    // at the end of the using. Image.FromStream needs its stream open for the
                    // image's lifetime.
                    context.Source = new Bitmap(image);
                    context.PropertyItems = image.PropertyItems;
                }

                context.Preview = (Bitmap)context.Source.Clone();
                this.Run(context, mode => mode == ProcessorMode.IsParallel);

                picture = context.Preview;
                if (Settings.Default.EnableImageProcessing)
                {
                    using (var p = new ImageProcessor(picture, Rectangle.Empty))
                    {
                        picture = p.Process();
                    }
                }

                // after the crop, so the demo text cannot be cut off
                var preview = context.Preview;
                // Capture-only processors draw on the processed picture. Preview is then restored,
                // so the finally block disposes both the earlier copy and the result.
                context.Preview = picture;
                this.Run(context, mode => mode == ProcessorMode.CaptureOnly);
                context.Preview = preview;

                return destination.Send(picture, context.PropertyItems);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                // Any failure, whether in loading, a processor or the destination, is logged and
                // reported as Failed rather than thrown.
                return CaptureResult.Failed;
            }
            finally
            {
                // Disposes whatever was created, even on failure; nulls are skipped when the file
                // could not be loaded.
                new[] { context.Source, context.Preview, picture }.Where(b => b != null).ToList().ForEach(b => b.Dispose());
            }
        }

        private void Run(ProcessorContext context, Func<ProcessorMode, bool> modeFilter)
        {
            lock (this.syncRoot)
            {
                // Holds the same lock as AddProcessor, so a processor added during a frame waits
                // until that frame is done. Processors run in registration order.
                foreach (var processor in this.processors.Where(p => p.IsEnabled && modeFilter(p.Mode)))
                {
                    processor.Process(context);
                }
            }
        }
    }
}
