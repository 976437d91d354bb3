/*
 * Connects the application to one PsCamera at a time and routes its output. Camera preview frames
 * go to the Worker, and the worker's processed frames are cloned and passed on as preview frames.
 * Shoot-button presses become capture requests. Parameter changes made on the camera are saved
 * into Settings and announced through CameraPropertyChanged. Saved parameters are pushed to the
 * camera on connect and on profile change. ConfigureWorker must run to install the processors and
 * hook the worker's output, and rotation changes take the worker's SyncRoot so they do not
 * interleave with frame processing.
 */
using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Reactive;
using System.Drawing;
using Mars.Common;
using Mars.Common.Tools;
using Mars.Common.LangRes;
using Mars.inPhoto.Core;
using Mars.inPhoto.Core.Protection;
using Mars.inPhoto.Core.Processing;
using Mars.inPhoto.Core.Processors;
using Mars.inPhoto.Ps.Camera;
using Mars.inPhoto.Ps.Properties;



namespace Mars.inPhoto.Ps
{
    public class ApplicationController : ApplicationControllerBase
    {
        AbstractCamera camera;

        readonly Worker worker;
        readonly FaceDetector faceDetector = new FaceDetector();
        readonly RotateProcessor rotateProcessor = new RotateProcessor();
        readonly DemoTextProcessor demoTextProcessor = new DemoTextProcessor();

        /// <summary>
        /// Runs strictly serially and stays off until EnableExposureControl(true) is called.
        /// </summary>
        readonly ExposureControlProcessor exposureControlProcessor = new ExposureControlProcessor()
        {
            Mode = ProcessorMode.IsStrictlySerial,
            IsEnabled = false,
        };

        /// <summary>
        /// Emits a payload-free signal after saved parameters are pushed to the camera or the
        /// camera reports a change; subscribers re-read the properties themselves.
        /// </summary>
        readonly Subject<Unit> cameraPropertyChanged = new Subject<Unit>();

        public ICameraErrorHandler CameraErrorHandler { get; set; }

        public IObservable<Unit> CameraPropertyChanged { get { return cameraPropertyChanged; } }

        public ApplicationController(Worker worker)
        {
            this.worker = worker;

            PSModuleAppSettings.ProfileChanged += ProfileChanged;

            // base settings
            PreviewFrameSize = new Size(320, 240);
        }


        /// <summary>
        /// Reconnecting the camera that is already connected, by ID, does nothing. Otherwise the
        /// old camera is disposed and the new one is built. Events are wired, saved parameters are
        /// sent, the ID is stored in core settings, and only then is the camera started. On a
        /// MarsException, an existing camera is disposed; if none exists, a disconnect is reported
        /// directly.
        /// </summary>
        public override void ConnectCamera(ICameraInfo cameraInfo)
        {
            if (camera != null && camera.ID == cameraInfo.ID)
                return;

            try
            {
                DisposeCamera();

                camera = new PsCamera((CameraInfo)cameraInfo);
                SubscribeToCameraEvents();
                SendSavedParamsToCamera();

                inPhoto.Core.Properties.Settings.Default.CameraName = cameraInfo.ID;

                camera.Start();
                OnCameraConnected(camera.DisplayName);
            }
            catch (Common.Exceptions.MarsException)
            {
                if (camera != null)
                    DisposeCamera();
                else
                    OnCameraDisconnected();
            }
        }

        /// <summary>
        /// Change notification is switched off for the whole batch. The Disposable in the using
        /// block re-enables it as the block is left, including when a SetParam throws. An empty
        /// setting string means "not saved" and that parameter is skipped.
        /// </summary>
        void SendSavedParamsToCamera()
        {
            camera.ControlRecPause = Settings.Default.ControlRecPause;
            camera.EnableCameraChangeNotification(false);
            using (new Disposable(() => camera.EnableCameraChangeNotification(true)))
            {
                if (Settings.Default.CPISOSpeed != "")
                    camera.SetParam(ParametersData.ParametersId.ISOSpeed_id, Settings.Default.CPISOSpeed);

                if (Settings.Default.CPFocusingZone != "")
                    camera.SetParam(ParametersData.ParametersId.FocusingZone_id, Settings.Default.CPFocusingZone);

                if (Settings.Default.CPExpComp != "")
                    camera.SetParam(ParametersData.ParametersId.ExpComp_id, Settings.Default.CPExpComp);

                if (Settings.Default.CPFlashComp != "")
                    camera.SetParam(ParametersData.ParametersId.FlashComp_id, Settings.Default.CPFlashComp);

                // Zoom has no empty check and is always sent.
                camera.SetParam(ParametersData.ParametersId.Zoom_id, Settings.Default.CPZoom);

                if (Settings.Default.CPMeteringType != "")
                    camera.SetParam(ParametersData.ParametersId.MeteringType_id, Settings.Default.CPMeteringType);               

                if (Settings.Default.CPResolution != "")
                    camera.SetParam(ParametersData.ParametersId.Resolution_id, Settings.Default.CPResolution);

                if (Settings.Default.CPImageQuality != "")
                    camera.SetParam(ParametersData.ParametersId.ImageQuality_id, Settings.Default.CPImageQuality);

                if (Settings.Default.CPWhiteBalance != "")
                    camera.SetParam(ParametersData.ParametersId.WhiteBalance_id, Settings.Default.CPWhiteBalance);

                if (Settings.Default.CPFlashMode != "")
                    camera.SetParam(ParametersData.ParametersId.FlashMode_id, Settings.Default.CPFlashMode);

                if (Settings.Default.CPAV != "")
                    camera.SetParam(ParametersData.ParametersId.Av_id, Settings.Default.CPAV);

                if (Settings.Default.CPTV != "")
                    camera.SetParam(ParametersData.ParametersId.Tv_id, Settings.Default.CPTV);

                if (Settings.Default.CPRedEyeCorr != "")
                {
                    camera.SetParam(ParametersData.ParametersId.RedEyeComp_id, Settings.Default.CPRedEyeCorr);
                    // The single red-eye setting drives both the compensation and the lamp
                    // parameters.
                    camera.SetParam(ParametersData.ParametersId.RedEyeLamp_id, Settings.Default.CPRedEyeCorr);             
                }
    
                if(Settings.Default.CPFlashPower != "")
                    camera.SetParam(ParametersData.ParametersId.FlashPower_id, Settings.Default.CPFlashPower);
                

                // Only one notification is raised, after the whole batch rather than per
                // parameter.
                cameraPropertyChanged.OnNext(Unit.Default);
            }
        }


        void SubscribeToCameraEvents()
        {
            camera.PlayingStarted += (s, e) => worker.CameraPlayingStarted();
            camera.NewFrame += (s, e) => worker.CameraNextFrame(e.Frame);            
            camera.Disposed += CameraDisposed;
            camera.ShootButtonPressed += CameraShootButtonPressed;
            camera.ParametersData.PropertyChangedByCamera += PropertyChangedByCamera;
        }

        /// <summary>
        /// Detaches the three named handlers. The PlayingStarted and NewFrame lambdas from
        /// SubscribeToCameraEvents cannot be removed by reference and remain on the camera
        /// instance.
        /// </summary>
        void UnsubscribeFromCameraEvents()
        {
            camera.Disposed -= CameraDisposed;
            camera.ShootButtonPressed -= CameraShootButtonPressed;
            camera.ParametersData.PropertyChangedByCamera -= PropertyChangedByCamera;
        }


        /// <summary>
        /// Copies the camera's current values into the saved settings. The six values wrapped in
        /// empty catches may throw; a failure keeps the previously saved value and does not stop
        /// the remaining copies, the save or the notification.
        /// </summary>
        void PropertyChangedByCamera(object sender, EventArgs eventArgs)
        {
            Settings.Default.CPZoom = camera.ParametersData.Zoom_Gui;
            Settings.Default.CPMeteringType = camera.ParametersData.MeteringType_Gui;
            Settings.Default.CPImageQuality = camera.ParametersData.ImageQuality_Gui;
            Settings.Default.CPWhiteBalance = camera.ParametersData.WhiteBalance_Gui;
            Settings.Default.CPISOSpeed = camera.ParametersData.ISOSpeed_Gui;
            Settings.Default.CPFocusingZone = camera.ParametersData.FocusingZone_Gui;
            Settings.Default.CPFlashMode = camera.ParametersData.FlashMode_Gui;
            Settings.Default.CPRedEyeCorr = camera.ParametersData.RedEyeCorr_Gui;

            try
            {
                Settings.Default.CPResolution = camera.ParametersData.Resolution_Gui;
            }
            catch { }

            try
            {
                Settings.Default.CPAV = camera.ParametersData.Av_Gui;
            }
            catch { }

            try
            {
                Settings.Default.CPTV = camera.ParametersData.Tv_Gui;
            }
            catch { }

            try
            {
                Settings.Default.CPExpComp = camera.ParametersData.ExpComp_Gui;
            }
            catch { }

            try
            {
                Settings.Default.CPFlashComp = camera.ParametersData.FlashComp_Gui;
            }
            catch { }

            try
            {
                Settings.Default.CPFlashPower = camera.ParametersData.FlashPower_Gui;
            }
            catch { }

            Settings.Default.Save();

            cameraPropertyChanged.OnNext(Unit.Default);
        }


        /// <summary>
        /// Does not clear the field. The field is set to null only in CameraDisposed, when the
        /// camera raises Disposed.
        /// </summary>
        void DisposeCamera()
        {
            if (camera != null)
                camera.Dispose();
        }

        /// <summary>
        /// CameraErrorHandler must be assigned before a camera disconnects. It receives the error
        /// and a callback that reads the camera's manual-exposition support. The field is then
        /// cleared, and the disconnect is reported with the handler's reconnect flag and message.
        /// </summary>
        void CameraDisposed(object sender, EventArgs<CameraError> e)
        {
            UnsubscribeFromCameraEvents();

            CameraErrorHandler.HandleError(e.Data, () => camera.ParametersData.IsManualExpositionSupported);
            
            camera = null;
            OnCameraDisconnected(CameraErrorHandler.NeedsReconnect, CameraErrorHandler.Message);
        }


        void CameraShootButtonPressed(object sender, EventArgs e)
        {
            OnImageCaptureRequested();
        }


        public override string CurrentCameraID
        {
            get
            {
                if (camera == null)
                    return null;

                return camera.ID;
            }
        }

        public override bool IsCameraConnected { get { return camera != null; } }
        public AbstractCamera Camera { get { return camera; } }


        public override void ConfigureWorker()
        {
            ApplyRotationSettings();
            SetDetectorOptions();

            rotateProcessor.Mode = ProcessorMode.IsParallel;
            worker.AddProcessor(rotateProcessor);
            worker.AddProcessor(faceDetector);
            worker.AddProcessor(exposureControlProcessor);     

            if (ProtectionStatus.DemoMode)
            {
                demoTextProcessor.Mode = ProcessorMode.CaptureOnly;
                demoTextProcessor.Text = string.Format(TxtRes.DemoText, AppInfo.ProductName);
                worker.AddProcessor(demoTextProcessor);
            }
            
            worker.NextFrame += WorkerNextFrame;
        }

        /// <summary>
        /// The clone gives the receiver its own bitmap, independent of the one the worker passed
        /// in.
        /// </summary>
        void WorkerNextFrame(Bitmap previewFrame)
        {
            OnNextPreviewFrame((Bitmap)previewFrame.Clone());
        }

        public override void Stop()
        {
            DisposeCamera();
        }

        public override void Pause()
        {
            if (camera != null)
                camera.Pause(true);
        }

        public override void Resume()
        {
            if (camera != null)
                camera.Pause(false);
        }


        /// <summary>
        /// Returns true at once when no camera is connected. Otherwise it starts a capture and
        /// returns false, and the result arrives later through OnCaptureCompleted.
        /// </summary>
        public override bool CaptureImage(ICaptureDestination destination)
        {
            if (camera == null)
                return true;

            if (ProtectionStatus.GuardantKey != null)
                GuardantCheck.HandleStrict();

            

            // The subscription is made before Capture is called, so a completion raised during
            // Capture is not missed. Take(1) drops the subscription after the first event, and
            // ObserveOn moves processing of the file onto the thread pool.
            Observable
                .FromEventPattern<CaptureCompletedEventArgs>(h => camera.CaptureCompleted += h,
                                                             h => camera.CaptureCompleted -= h)
                .Take(1)            
                .ObserveOn(Scheduler.ThreadPool)
                .Subscribe(x => CameraOnCaptureCompleted(x.EventArgs, destination));

            camera.Capture();
            return false;
        }

        private void CameraOnCaptureCompleted(CaptureCompletedEventArgs e, ICaptureDestination destination)
        {
            // Turns the capture-only demo text on from the first capture onward; it is never
            // turned off here.
            demoTextProcessor.IsEnabled = true;

            var result = worker.ProcessCaptured(e.FileName, destination);
            OnCaptureCompleted(result);
        }


        /// <summary>
        /// Every rotation change happens under the worker's SyncRoot and resets the face detector's
        /// result.
        /// </summary>
        public override void ApplyRotationSettings()
        {
            lock (worker.SyncRoot)
            {
                faceDetector.ResetResult();
                rotateProcessor.RotateFlip = inPhoto.Core.Properties.Settings.Default.Rotation;
            }
        }

        /// <summary>
        /// The rotated value is written back to core settings, which are not saved here.
        /// </summary>
        public override void RotateLeft()
        {
            lock (worker.SyncRoot)
            {
                faceDetector.ResetResult();
                rotateProcessor.RotateLeft();
                inPhoto.Core.Properties.Settings.Default.Rotation = rotateProcessor.RotateFlip;
            }
        }

        public override void RotateRight()
        {
            lock (worker.SyncRoot)
            {
                faceDetector.ResetResult();
                rotateProcessor.RotateRight();
                inPhoto.Core.Properties.Settings.Default.Rotation = rotateProcessor.RotateFlip;
            }
        }

        public override void RotationReset()
        {
            lock (worker.SyncRoot)
            {
                faceDetector.ResetResult();
                rotateProcessor.ResetRotation();
                inPhoto.Core.Properties.Settings.Default.Rotation = rotateProcessor.RotateFlip;
            }
        }

        /// <summary>
        /// Requires a connected camera; the field is not null-checked here or in the zoom and
        /// battery properties below.
        /// </summary>
        public override void UpdateAeAf()
        {
            camera.UpdateAeAf();
        }
        

        public int MaxZoom { get { return camera.ParametersData.MaxZoom; } }

        public int Zoom 
        { 
            get { return camera.ParametersData.Zoom_Gui;}
            set
            {
                camera.SetParam(ParametersData.ParametersId.Zoom_id, value);
            }
        }

        public ParametersData.BatteryLevel BatteryLevel { get { return camera.ParametersData.BatteryLevel_Gui; } }


        /// <summary>
        /// Re-sends saved parameters only when a camera is connected.
        /// </summary>
        void ProfileChanged(object sender, EventArgs args)
        {
            if (camera != null)
                SendSavedParamsToCamera();
        }


        /// <summary>
        /// Face detection is enabled only when detection, tracking and image processing are all
        /// switched on in the settings.
        /// </summary>
        public override void SetDetectorOptions()
        {
            var coreSettings = inPhoto.Core.Properties.Settings.Default;
            faceDetector.FaceTrackingSpeed = coreSettings.FaceTrackingSpeed;
            faceDetector.IsEnabled = coreSettings.EnableFaceDetection && coreSettings.EnableFaceTracking && coreSettings.EnableImageProcessing;
        }

        public override void EnableExposureControl(bool enable)
        {
            exposureControlProcessor.IsEnabled = enable;
        }
    }
}
