using System;
using Mars.Common;

namespace Mars.inPhoto.Ps.Camera
{
    public interface ICameraErrorHandler : IService
    {
        void HandleError(CameraError error, Func<bool> isManualExpositionSupported);

        bool NeedsReconnect { get; }

        /// <summary>
        /// What to tell the user, null when nothing went wrong.
        /// </summary>
        string Message { get; }
    }

    [ServiceMeta(Shared = true)]
    public class CameraErrorHandler : ICameraErrorHandler
    {
        public bool NeedsReconnect { get; private set; }

        public string Message { get; private set; }

        public void HandleError(CameraError error, Func<bool> isManualExpositionSupported)
        {
            // a camera that has gone away may be plugged in again or replaced by another one
            NeedsReconnect = error == CameraError.Disconnected;
            Message = error == CameraError.Disconnected ? "The camera has been disconnected." : null;
        }
    }
}
