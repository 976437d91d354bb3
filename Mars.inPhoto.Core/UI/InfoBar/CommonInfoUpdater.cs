namespace Mars.inPhoto.Core.UI.InfoBar
{
    using System;
    using System.Linq;

    using Mars.Common;
    using Mars.inPhoto.Core.Properties;

    /// <summary>
    /// Shows the connected camera and the live-view scale in the main form's status text,
    /// e.g. "Camera 1 | 50%" for a 320x240 view of a 640x480 frame.
    /// </summary>
    public class CommonInfoUpdater : IService
    {
        public IApplicationController ApplicationController { get; set; }

        public Lazy<IUICommandsHandler> UICommands { get; set; }

        public Lazy<IMainForm> MainForm { get; set; }

        public void Update()
        {
            if (!this.ApplicationController.IsCameraConnected)
            {
                this.MainForm.Value.StatusText = Resources.Status_NoCamera;
                return;
            }

            string id = this.ApplicationController.CurrentCameraID;
            var camera = this.ApplicationController.CameraList.Get().FirstOrDefault(c => c.ID == id);
            var frame = this.UICommands.Value.PreviewFrameSize;
            var view = this.UICommands.Value.LiveViewSize;
            int scale = frame.IsEmpty ? 100 : (int)Math.Round(100 * Math.Min((double)view.Width / frame.Width, (double)view.Height / frame.Height));
            this.MainForm.Value.StatusText = string.Format("{0} | {1}%", camera != null ? camera.DisplayName : id, scale);
        }
    }
}
