/*
 * Detects faces in the background and draws the latest result on each preview. Every
 * FaceTrackingSpeed-th frame, when the worker is idle, Process hands a clone of the source to a
 * BackgroundWorker. The worker fills a FaceDetectionResult from ImageProcessor, and the completion
 * handler stores it in Result. Process copies Result into the context and draws it under the base
 * class lock.
 */
namespace Mars.inPhoto.Core.Processors
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	using ImageProcessorModule;

	using Mars.Common;
	using Mars.inPhoto.Core.Processing;
    using System.IO;
    using System.Runtime.InteropServices;

	public class FaceDetector : ProcessorBase, IDisposable
    {
        [CanBeNull]
        protected FaceDetectionResult Result { get; set; }

        public int FaceTrackingSpeed { get; set; }

		private readonly BackgroundWorker worker = new BackgroundWorker();

        public FaceDetector()
		{
			this.worker.RunWorkerCompleted += this.RunWorkerCompleted;
			this.worker.DoWork += DoWork;
			this.worker.WorkerSupportsCancellation = true;
		}

        /// <summary>
        /// Given to ImageProcessor as the starting face rectangle; if it comes back unchanged, no
        /// face was found.
        /// </summary>
        private static readonly Rectangle defaultFaceRect = new Rectangle(1, 1, 1, 1);

        /// <summary>
        /// Requests cancellation of a run in flight, so its result is dropped, and clears the
        /// current result.
        /// </summary>
        public void ResetResult()
        {
            this.worker.CancelAsync();
            this.Result = null;
        }

		private static void DoWork(object sender, DoWorkEventArgs args)
		{
			var frame = args.Argument as Bitmap;

			if (frame == null)
			{
				throw new ArgumentException("frame as Bitmap == null");
			}

			try
			{
                var res = new FaceDetectionResult();
                using (var proc = new ImageProcessor(frame, defaultFaceRect))
                {
                    res.IsFaceDetected = proc.FaceRectangle != defaultFaceRect;
                    res.NotFit = proc.NotFit;
                    res.Crop = proc.CropRectangle;
                    res.Face = proc.FaceRectangle;
                    res.RawRectangles = proc.RawRectangles;
                }

                var backgroundWorker = (BackgroundWorker)sender;

                // Checked only after detection ends, so a cancel requested meanwhile discards the
                // finished result.
                if(backgroundWorker.CancellationPending)
                {
                    args.Cancel = true;
                }
                else
                {
                    args.Result = res;
                }
			}
			finally
			{
				// The frame is a clone made for this run, so it is disposed whether detection
				// succeeds or throws.
				frame.Dispose();
			}
		}

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // Cleared first so an error or a cancel leaves no stale result.
            this.Result = null;

            var error = args.Error;
            if (error != null)
            {
                // These three exception types end the run quietly; any other error is rethrown.
                if (error is InvalidOperationException || error is SEHException || error is FileNotFoundException)
                {
                    return;
                }

                throw error;
            }

            if (args.Cancelled)
            {
                return;
            }

            this.Result = args.Result as FaceDetectionResult;
        }

        internal override void CameraPlayingStarted()
        {
            base.CameraPlayingStarted();

            this.Result = null;
            this.framesCounter = 0;
        }

		public override void Process(ProcessorContext context)
		{
            lock (this.SyncRoot)
            {
                this.DetectFace(context);

                if (this.Result != null)
                {
                    context.FaceDetectionResult = this.Result.Clone();
                }

                // Result may be null here, in which case DrawFace draws nothing.
                FaceDrawer.DrawFace(context.Preview, this.Result);
            }
		}

        private long framesCounter;

        protected void DetectFace(ProcessorContext context)
        {
            this.framesCounter++;
            // With FaceTrackingSpeed 5, frames 5, 10, 15 and so on start detection unless the
            // worker is still busy; a speed of 0 or less never starts it.
            if (!this.worker.IsBusy && this.FaceTrackingSpeed > 0 && this.framesCounter % this.FaceTrackingSpeed == 0)
            {
                this.worker.RunWorkerAsync(context.Source.Clone());
            }
        }

        private bool disposed;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The worker is unhooked and disposed only on an explicit Dispose; the finalizer
                // just marks the object disposed.
                if (disposing && this.worker != null)
                {
                    this.worker.RunWorkerCompleted -= this.RunWorkerCompleted;
                    this.worker.DoWork -= DoWork;
                    this.worker.Dispose();
                }
                
                this.disposed = true;
            }
        }

        ~FaceDetector()
        {
            this.Dispose(false);
        }
    }
}
