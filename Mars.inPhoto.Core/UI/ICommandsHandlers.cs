namespace Mars.inPhoto.Core.UI
{
    using System;
    using System.Drawing;
    using System.Reactive;

    /// <summary>
    /// The main window's view sizes, read by the info bar.
    /// </summary>
    public interface IUICommandsHandler
    {
        Size PreviewFrameSize { get; }

        Size LiveViewSize { get; }
    }

    /// <summary>
    /// The camera commands of the main window that the time-lapse window calls.
    /// </summary>
    public interface ICameraCommandsHandler
    {
        /// <summary>
        /// Fires each time a capture has ended, whatever its result.
        /// </summary>
        IObservable<Unit> CaptureCompleted { get; }

        bool IsCaptureToFileEnabled { get; }

        void CaptureToFile();
    }
}
