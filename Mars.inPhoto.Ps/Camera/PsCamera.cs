/*
 * Drives a SimulatedCamera as an AbstractCamera. The constructor opens the device, wrapping any
 * failure in a MarsException, and only then subscribes to its events. Start streams frames that
 * fit in 320×240: each frame goes to OnNewFrame unless paused, and the first one delivered also
 * raises OnPlayingStarted. Capture shoots on a thread-pool thread and reports through
 * OnCaptureCompleted, keeping one shot file at a time. Losing the device marks the camera
 * Disconnected and disposes it, and Dispose detaches, stops and removes the last shot once only.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using Mars.Common.Exceptions;
using Mars.Common.Tools;
using Stubs.Camera;

namespace Mars.inPhoto.Ps.Camera
{
    public class PsCamera : AbstractCamera
    {
        /// <summary>
        /// The live frames fit in this size, the controller's PreviewFrameSize.
        /// </summary>
        static readonly Size FrameSize = new Size(320, 240);

        readonly CameraInfo info;
        readonly SimulatedCamera device;
        /// <summary>
        /// Written by Pause on the caller's thread and read in DeviceFrame on the device's
        /// streaming thread, hence volatile.
        /// </summary>
        volatile bool paused;
        volatile string lastShot;
        /// <summary>
        /// Set once and never reset, so OnPlayingStarted fires at most once per instance, even
        /// across Stop and Start.
        /// </summary>
        bool playing;
        bool disposed;

        public PsCamera(CameraInfo info)
        {
            this.info = info;
            device = info.Device;
            try
            {
                device.Open();
            }
            catch (Exception ex)
            {
                throw new MarsException(info.DisplayName + ": " + ex.Message, ex);
            }

            ParametersData = new ParametersData
            {
                MaxZoom = SimulatedCamera.MaxZoom,
                IsManualExpositionSupported = true,
                BatteryLevel_Gui = GetBatteryLevel()
            };

            device.Frame += DeviceFrame;
            device.ParameterChanged += DeviceParameterChanged;
            device.ShootButtonPressed += DeviceShootButtonPressed;
            device.Lost += DeviceLost;
        }

        public override string DisplayName { get { return info.DisplayName; } }

        public override string ID { get { return info.ID; } }

        public override void Start()
        {
            // The device fits the scene into FrameSize keeping its shape: a 640×480 scene gives a
            // fit of 0.5 and so 320×240 frames.
            device.StartStreaming(FrameSize);
            IsRunning = true;
        }

        public override void Stop()
        {
            // The device only drops its thread reference, so one frame already under way can still
            // reach DeviceFrame after this returns.
            device.Stop();
            IsRunning = false;
        }

        public override void Pause(bool pause)
        {
            // The flag alone makes DeviceFrame drop frames; without ControlRecPause the device
            // keeps rendering them.
            paused = pause;
            // the camera itself stops its live view as well
            if (ControlRecPause)
                device.Pause(pause);
        }

        void DeviceFrame(object sender, Bitmap frame)
        {
            // Every frame is disposed when this handler returns, dropped or not, so it is valid
            // only during OnNewFrame.
            using (frame)
            {
                if (paused)
                    return;

                if (!playing)
                {
                    playing = true;
                    OnPlayingStarted();
                }
                OnNewFrame(frame);
            }
        }

        /// <summary>
        /// The shot stays until the next one or until the camera goes, so the picture is processed first.
        /// </summary>
        public override void Capture()
        {
            // The previous file is deleted before the new shot is taken, even if that shot then
            // fails.
            DeleteLastShot();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string file = null;
                Exception error = null;
                try
                {
                    file = lastShot = device.Shoot();
                    ParametersData.BatteryLevel_Gui = GetBatteryLevel();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Raised on the thread-pool thread; file stays null when Shoot threw.
                OnCaptureCompleted(file, error);
            });
        }

        void DeleteLastShot()
        {
            if (lastShot != null)
                IOUtils.TryDeleteFile(lastShot);
        }

        ParametersData.BatteryLevel GetBatteryLevel()
        {
            // Maps percent to level: 0 gives 0, 1–33 give 1, 34–66 give 2, 67–99 give 3 and 100
            // gives 4, then the result is capped at Full.
            return (ParametersData.BatteryLevel)Math.Min((int)ParametersData.BatteryLevel.Full, (device.BatteryPercent + 32) / 33);
        }

        public override void UpdateAeAf()
        {
            device.RefocusAeAf();
        }

        public override void SetParam(ParametersData.ParametersId id, object value)
        {
            device.SetParam(id.ToString(), Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        void DeviceParameterChanged(object sender, string name)
        {
            // Enum.Parse throws for a name outside ParametersId; names set through SetParam come
            // from id.ToString(), so they map back.
            var id = (ParametersData.ParametersId)Enum.Parse(typeof(ParametersData.ParametersId), name);
            ParametersData.Set(id, device.GetParam(name), cameraChangeNotificationEnabled);
        }

        void DeviceShootButtonPressed(object sender, EventArgs e)
        {
            OnShootButtonPressed();
        }

        void DeviceLost(object sender, EventArgs e)
        {
            // Set first so CameraError already reads Disconnected while Dispose runs; this handler
            // runs on the device's streaming thread.
            CameraError = CameraError.Disconnected;
            Dispose();
        }

        public override void GetCameraInfo(out string camModel, out string firmwareVer, out string chdkVer)
        {
            camModel = device.Model;
            firmwareVer = "1.0";
            chdkVer = "";
        }

        public override void EnableCameraChangeNotification(bool enable)
        {
            cameraChangeNotificationEnabled = enable;
        }

        public override void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            device.Frame -= DeviceFrame;
            device.ParameterChanged -= DeviceParameterChanged;
            device.ShootButtonPressed -= DeviceShootButtonPressed;
            device.Lost -= DeviceLost;
            Stop();
            DeleteLastShot();
            OnDisposed();
        }
    }
}
