/*
 * Base for camera controllers. Subclasses do the device work and report through the protected On
 * methods, which push values into Rx subjects exposed as observables. A flag set on connect and
 * cleared by the first frame or by a disconnect makes the first frame after each connect raise
 * PreviewStarted just before that frame. Subjects deliver on whatever thread calls the On method.
 */
namespace Mars.inPhoto.Core
{
    using System;
    using System.Drawing;
    using System.Reactive;
    using System.Reactive.Subjects;

    using Mars.Common.Logging;
    using Mars.inPhoto.Core.Processing;

    public abstract class ApplicationControllerBase : IApplicationController
    {
        /// <summary>
        /// These subjects are never completed here, so subscribers receive no OnCompleted.
        /// </summary>
        private readonly Subject<Unit> previewStarted = new Subject<Unit>();
        private readonly Subject<Bitmap> nextPreviewFrame = new Subject<Bitmap>();
        private readonly Subject<CaptureResult> captureCompleted = new Subject<CaptureResult>();
        private readonly Subject<bool> cameraConnected = new Subject<bool>();
        private readonly Subject<Unit> reconnectRequested = new Subject<Unit>();
        private readonly Subject<Unit> imageCaptureRequested = new Subject<Unit>();

        /// <summary>
        /// Set on connect, so the next frame also raises PreviewStarted.
        /// </summary>
        private volatile bool waitingFirstFrame;

        public abstract bool IsCameraConnected { get; }

        public abstract string CurrentCameraID { get; }

        /// <summary>
        /// Only subclasses set this.
        /// </summary>
        public Size PreviewFrameSize { get; protected set; }

        public ICameraList CameraList { get; set; }

        public IObservable<Unit> PreviewStarted { get { return this.previewStarted; } }

        public IObservable<Bitmap> NextPreviewFrame { get { return this.nextPreviewFrame; } }

        public IObservable<CaptureResult> CaptureCompleted { get { return this.captureCompleted; } }

        public IObservable<bool> CameraConnected { get { return this.cameraConnected; } }

        public IObservable<Unit> ReconnectRequested { get { return this.reconnectRequested; } }

        public IObservable<Unit> ImageCaptureRequested { get { return this.imageCaptureRequested; } }

        public abstract void ConfigureWorker();

        public abstract void ConnectCamera(ICameraInfo cameraInfo);

        public abstract void Stop();

        public abstract void Pause();

        public abstract void Resume();

        public abstract bool CaptureImage(ICaptureDestination destination);

        public abstract void ApplyRotationSettings();

        public abstract void RotateLeft();

        public abstract void RotateRight();

        public abstract void RotationReset();

        public abstract void UpdateAeAf();

        public abstract void SetDetectorOptions();

        public abstract void EnableExposureControl(bool enable);

        protected void OnCameraConnected(string name)
        {
            Log.InfoFormat("Camera '{0}' connected", name);
            // raised before the flag is set, so PreviewStarted (the frame thread's) never comes first
            this.cameraConnected.OnNext(true);
            this.waitingFirstFrame = true;
        }

        protected void OnCameraDisconnected()
        {
            // Cleared first, so a frame that arrives after the disconnect does not raise
            // PreviewStarted.
            this.waitingFirstFrame = false;
            this.cameraConnected.OnNext(false);
        }

        protected void OnCameraDisconnected(bool needsReconnect, string message)
        {
            // An empty message only skips the log line; the disconnect is still raised.
            if (!string.IsNullOrEmpty(message))
            {
                Log.InfoFormat("Camera disconnected: {0}", message);
            }

            this.OnCameraDisconnected();

            if (needsReconnect)
            {
                // Raised after CameraConnected(false), so subscribers see the disconnect before
                // the reconnect request.
                this.reconnectRequested.OnNext(Unit.Default);
            }
        }

        protected void OnImageCaptureRequested()
        {
            this.imageCaptureRequested.OnNext(Unit.Default);
        }

        protected void OnNextPreviewFrame(Bitmap frame)
        {
            if (this.waitingFirstFrame)
            {
                // Cleared before raising, so a frame passed in by a PreviewStarted subscriber does
                // not raise it again.
                this.waitingFirstFrame = false;
                this.previewStarted.OnNext(Unit.Default);
            }

            // Subscribers all receive the same Bitmap instance the subclass passed in.
            this.nextPreviewFrame.OnNext(frame);
        }

        protected void OnCaptureCompleted(CaptureResult result)
        {
            this.captureCompleted.OnNext(result);
        }
    }
}
