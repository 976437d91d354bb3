/*
 * Sets the contract between the UI and the camera side. Properties and observable streams report
 * connection state, preview frames and capture outcomes. The methods drive connecting, pausing and
 * resuming, capturing, rotation and processing settings. A capture may finish at once or later
 * through CaptureCompleted.
 */
namespace Mars.inPhoto.Core
{
    using System;
    using System.Drawing;
    using System.Reactive;

    using Mars.inPhoto.Core.Processing;

    public interface IApplicationController
    {
        bool IsCameraConnected { get; }

        string CurrentCameraID { get; }

        Size PreviewFrameSize { get; }

        ICameraList CameraList { get; }

        IObservable<Unit> PreviewStarted { get; }

        IObservable<Bitmap> NextPreviewFrame { get; }

        IObservable<CaptureResult> CaptureCompleted { get; }

        IObservable<bool> CameraConnected { get; }

        IObservable<Unit> ReconnectRequested { get; }

        IObservable<Unit> ImageCaptureRequested { get; }

        void ConfigureWorker();

        void ConnectCamera(ICameraInfo cameraInfo);

        void Stop();

        void Pause();

        void Resume();

        /// <summary>
        /// False when the result comes later through CaptureCompleted.
        /// </summary>
        bool CaptureImage(ICaptureDestination destination);

        void ApplyRotationSettings();

        void RotateLeft();

        void RotateRight();

        void RotationReset();

        void UpdateAeAf();

        void SetDetectorOptions();

        void EnableExposureControl(bool enable);
    }
}
