/*
 * Wraps one simulated camera device as an ICameraInfo, exposing its Id and Name; ToString returns
 * the name so lists show it.
 */
using Mars.inPhoto.Core;
using Stubs.Camera;

namespace Mars.inPhoto.Ps.Camera
{
    public class CameraInfo : ICameraInfo
    {
        internal CameraInfo(SimulatedCamera device)
        {
            Device = device;
        }

        internal SimulatedCamera Device { get; private set; }

        public string ID { get { return Device.Id; } }

        public string DisplayName { get { return Device.Name; } }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
