namespace Mars.inPhoto.Core
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reactive;

    /// <summary>
    /// Quarter turns; RotateProcessor relies on the values running 0..3.
    /// </summary>
    public enum Rotation
    {
        None = 0,
        Rotate90 = 1,
        Rotate180 = 2,
        Rotate270 = 3
    }

    public enum RotationDirection
    {
        None,
        Left,
        Right
    }

    public class NewFrameEventArgs : EventArgs
    {
        public Bitmap Frame { get; set; }
    }

    public class PlayingStartedEventArgs : EventArgs
    {
    }

    public class PlayingFinishedEventArgs : EventArgs
    {
    }

    public interface ICamera
    {
        event EventHandler<NewFrameEventArgs> NewFrame;

        event EventHandler<PlayingStartedEventArgs> PlayingStarted;

        event EventHandler<PlayingFinishedEventArgs> PlayingFinished;
    }

    public interface ICameraInfo
    {
        string ID { get; }

        string DisplayName { get; }
    }

    /// <summary>
    /// The cameras that can be connected now. CameraFound tells whether a newly attached camera is
    /// supported; CameraReady fires when the list has changed and a camera can be connected.
    /// </summary>
    public interface ICameraList
    {
        IList<ICameraInfo> Get();

        IObservable<bool> CameraFound { get; }

        IObservable<Unit> CameraReady { get; }
    }
}
