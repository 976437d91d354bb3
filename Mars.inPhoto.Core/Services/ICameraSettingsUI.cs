namespace Mars.inPhoto.Core.Services
{
    using System;

    /// <summary>
    /// The camera-settings window; the program that knows the camera implements it.
    /// </summary>
    public interface ICameraSettingsUI
    {
        IObservable<bool> FormVisible { get; }

        void Show();

        void Close();

        void SetVisible(bool visible);

        void SetLocked(bool locked);
    }
}
