/*
 * Defines the base for camera drivers. A derived class implements Start, Stop, Pause, Capture and
 * parameter setting, and reports back by calling the protected On… methods, which raise the
 * matching public events. Each private backing event starts with an empty handler, so raising it
 * needs no null check even when nobody subscribes. CaptureCompleted carries the captured file name
 * or an error. Disposed carries whatever CameraError the derived class set beforehand.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Mars.inPhoto.Core;
using Mars.Common.Tools;
using Mars.inPhoto.Ps.Camera;

namespace Mars.inPhoto.Ps
{
    /// <summary>
    /// Result of one capture. Both values are fixed at construction, and the class does not require
    /// that exactly one of them is set.
    /// </summary>
    public class CaptureCompletedEventArgs: EventArgs
    {
        public string FileName { get; private set; }
        public Exception Error { get; private set; }

        public CaptureCompletedEventArgs(string fileName, Exception error)
        {
            this.FileName = fileName;
            this.Error = error;
        }
    }
    

    public abstract class AbstractCamera : ICamera, IDisposable
    {
        /// <summary>
        /// The empty lambda keeps the delegate non-null, so OnCaptureCompleted can invoke it
        /// directly. The public accessors below only add and remove handlers.
        /// </summary>
        private event EventHandler<CaptureCompletedEventArgs> _CaptureCompleted = (s, e) => {};

        public abstract void Capture();

        public event EventHandler<CaptureCompletedEventArgs> CaptureCompleted
        {
            add { _CaptureCompleted += value; }
            remove { _CaptureCompleted -= value; }
        }
        protected void OnCaptureCompleted(string fileName, Exception error)
        {
            _CaptureCompleted(this, new CaptureCompletedEventArgs(fileName, error));
        }


        private event EventHandler<EventArgs<CameraError>> _Disposed = (s, e) => {};

        public event EventHandler<EventArgs<CameraError>> Disposed
        {
            add { _Disposed += value; }
            remove { _Disposed -= value; }
        }
        protected void OnDisposed()
        {
            // Data is read from CameraError at the moment the event is raised. A derived class
            // must assign CameraError before calling OnDisposed for subscribers to see the cause.
            _Disposed(this, new EventArgs<CameraError>() { Data = CameraError });
        }

        private event EventHandler _ShootButtonPressed = (s, e) => { };

        public event EventHandler ShootButtonPressed
        {
            add { _ShootButtonPressed += value; }
            remove { _ShootButtonPressed -= value; }
        }
        protected void OnShootButtonPressed()
        {
            _ShootButtonPressed(this, EventArgs.Empty);
        }

        private event EventHandler<NewFrameEventArgs> _NewFrame = (s, e) => { };

        protected void OnNewFrame(Bitmap frame)
        {
            _NewFrame(this, new NewFrameEventArgs { Frame = frame });
        }

        /// <summary>
        /// Protected so that only derived drivers set the error that OnDisposed reports.
        /// </summary>
        protected CameraError CameraError { get; set; }

        public abstract string DisplayName { get; }
        public abstract string ID { get; }

        public ParametersData ParametersData { get; protected set; }

        #region ICamera Members

        public event EventHandler<NewFrameEventArgs> NewFrame
        {
            add { _NewFrame += value; }
            remove { _NewFrame -= value; }
        }

        /// <summary>
        /// PlayingStarted and PlayingFinished are public field-like events, yet like the private
        /// ones they start with an empty handler, so invoking them with no subscribers is harmless.
        /// </summary>
        public event EventHandler<PlayingStartedEventArgs> PlayingStarted = (s, e) => {};
        protected void OnPlayingStarted()
        {
            PlayingStarted(this, new PlayingStartedEventArgs());
        }

        public event EventHandler<PlayingFinishedEventArgs> PlayingFinished = (s, e) => {};

        #endregion

        public bool IsRunning { get; set; }
        public bool ControlRecPause { get; set; }

        protected bool cameraChangeNotificationEnabled = true;
        public abstract void Dispose();

        public abstract void Start();

        public abstract void Stop();

        public abstract void Pause(bool pause);

        public abstract void UpdateAeAf();

        public abstract void SetParam(ParametersData.ParametersId id, object value);

        public abstract void GetCameraInfo(out string camModel, out string firmwareVer, out string chdkVer);

        public abstract void EnableCameraChangeNotification(bool enable);
        
    }
}
