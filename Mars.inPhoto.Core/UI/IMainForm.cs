/*
 * Lets services work with the main window through an interface rather than a Form: its events and
 * members mirror those of a WinForms form, plus the tray icon, menus, panels and status text.
 * StatusService writes StatusText through the UI scheduler, while CommonInfoUpdater sets it
 * directly. CameraSettingsUI casts it to IWin32Window to own the settings window, so an
 * implementation has to be a window too.
 */
namespace Mars.inPhoto.Core.UI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public interface IMainForm
    {
        event EventHandler Load;
        event EventHandler Shown;
        event FormClosingEventHandler FormClosing;
        event FormClosedEventHandler FormClosed;
        event EventHandler VisibleChanged;
        event EventHandler SizeChanged;
        event EventHandler ResizeBegin;
        event EventHandler Resize;
        event EventHandler ResizeEnd;

        IntPtr Handle { get; }
        bool Visible { get; }
        FormWindowState WindowState { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
        Size MinimumSize { get; set; }
        bool UseWaitCursor { get; set; }
        Icon Icon { get; set; }
        string Text { get; set; }

        NotifyIcon TrayIcon { get; }
        ContextMenuStrip TrayMenu { get; }
        MenuStrip MainMenu { get; }
        Panel MainPanel { get; }
        Panel RightPanel { get; }

        /// <summary>
        /// Text of the status bar; StatusService writes it.
        /// </summary>
        string StatusText { get; set; }

        void Show();
        void Hide();
        void Close();
        void ResetWaitCursor();
        void SetCompactMode(bool isCompactMode);
        void SetLocked(bool locked);
    }

    public interface IMainFormPresenter
    {
        Icon Icon { get; set; }

        void SetMainForm(IMainForm form);

        void SetTwainMode();

        void SetShouldCapture();
    }

    public enum ApplicationMode
    {
        Standalone,
        TWAIN,
        Terminating
    }
}
