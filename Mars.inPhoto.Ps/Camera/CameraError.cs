/*
 * Camera faults; CameraErrorHandler treats Disconnected as needing reconnect and a message.
 */
namespace Mars.inPhoto.Ps.Camera
{
    public enum CameraError
    {
        None,
        Disconnected
    }
}
