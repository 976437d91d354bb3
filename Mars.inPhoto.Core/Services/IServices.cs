/*
 * Service contracts that other parts of the program resolve through IService: status text,
 * messages and dialogs, busy indicator, locked mode, help, updates, about box, capture prompt and
 * countdown. StatusService, HelpService and VoiceService implement three of them.
 */
namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Windows.Forms;

    using Mars.Common;

    public interface IBusyIndicatorService : IService
    {
        void SetParent(Control parent);

        void Show(string message);

        void Close();
    }

    public interface IStatusService : IService
    {
        void Update(string text);
    }

    public interface IMessagingService : IService
    {
        void Info(string message);

        void Error(string message);

        void Warn(string message);

        bool ErrorDialog(string message);

        bool WarnDialog(string message);

        /// <summary>
        /// Returns whether the user confirmed; input is an out parameter, so every implementation
        /// that returns must assign it, even on cancel.
        /// </summary>
        bool InputDialog(string title, string description, out string input);

        /// <summary>
        /// value is passed by ref, so the dialog can read it as the starting number and write the
        /// entered one back; minValue and maxValue are the range handed to the dialog.
        /// </summary>
        bool NumberInputDialog(string title, string description, int minValue, int maxValue, ref int value);
    }

    public interface IAuthorizationService : IService
    {
        bool LockedMode { get; }

        bool LockOnExit { get; }

        IObservable<bool> LockedModeChanged { get; }

        IObservable<bool> LockOnExitChanged { get; }

        void ToggleLockedMode();

        void ToggleLockOnExit();

        void ChangePassword();

        void HandleApplicationExit();
    }

    public interface IHelpService : IService
    {
        void ShowHelpContent();

        void SendErrorReport();
    }

    public interface IUpdaterService : IService
    {
        void CheckUpdate(bool checkDate);
    }

    public interface IAboutService : IService
    {
        void Show();
    }

    public interface IVoiceService : IService
    {
        void Start();

        void AddCountDownControl(Control parent, Control liveView);

        void RunInformant();

        void ResetInformant();
    }

    /// <summary>
    /// Has the same three members as CountdownTimer.
    /// </summary>
    public interface ITimerService : IService
    {
        bool Enabled { get; set; }

        int Seconds { get; set; }

        void Start();
    }
}
