/*
 * Get builds a fresh list on each call, wrapping every device in SimulatedCamera.Attached in a new
 * CameraInfo, so each call returns new instances. The two subjects are exposed only as
 * IObservable, so callers can subscribe but cannot push values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Mars.Common;
using Mars.inPhoto.Core;
using Stubs.Camera;

namespace Mars.inPhoto.Ps.Camera
{
    /// <summary>
    /// The cameras attached to the computer.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class CameraList : ICameraList, IService
    {
        readonly Subject<bool> cameraFound = new Subject<bool>();
        readonly Subject<Unit> cameraReady = new Subject<Unit>();

        public IList<ICameraInfo> Get()
        {
            return SimulatedCamera.Attached.Select(device => (ICameraInfo)new CameraInfo(device)).ToList();
        }

        public IObservable<bool> CameraFound { get { return cameraFound; } }

        public IObservable<Unit> CameraReady { get { return cameraReady; } }
    }
}
