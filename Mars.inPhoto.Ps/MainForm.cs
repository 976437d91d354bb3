using System.Drawing;
using System.Windows.Forms;
using Mars.inPhoto.Core.UI;

namespace Mars.inPhoto.Ps
{
    public class MainForm : Form, IMainForm
    {
        readonly MenuStrip mainMenu = new MenuStrip { Dock = DockStyle.Top };
        readonly Panel mainPanel = new Panel { Dock = DockStyle.Fill };
        readonly Panel rightPanel = new Panel { Dock = DockStyle.Right, Width = 180 };
        readonly StatusStrip statusStrip = new StatusStrip();
        // not empty: Mono sizes an empty status strip 5 px high until the first status, so the live
        // view the presenter measures at Load would be too tall for the View menu's sizes
        readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft, Text = " " };
        readonly ContextMenuStrip trayMenu = new ContextMenuStrip();
        readonly NotifyIcon trayIcon = new NotifyIcon();

        public MainForm()
        {
            Size = new Size(840, 560);
            StartPosition = FormStartPosition.CenterScreen;
            trayIcon.ContextMenuStrip = trayMenu;
            statusStrip.Items.Add(statusLabel);

            // docked in reverse order: menu and status first, then the buttons, the live view fills the rest
            Controls.Add(mainPanel);
            Controls.Add(rightPanel);
            Controls.Add(statusStrip);
            Controls.Add(mainMenu);
            MainMenuStrip = mainMenu;
        }

        public NotifyIcon TrayIcon { get { return trayIcon; } }
        public ContextMenuStrip TrayMenu { get { return trayMenu; } }
        public MenuStrip MainMenu { get { return mainMenu; } }
        public Panel MainPanel { get { return mainPanel; } }
        public Panel RightPanel { get { return rightPanel; } }

        public string StatusText
        {
            get { return statusLabel.Text; }
            set { statusLabel.Text = value; }
        }

        public void ResetWaitCursor()
        {
            UseWaitCursor = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The menu goes; the presenter puts it in the live view's context menu.
        /// </summary>
        public void SetCompactMode(bool isCompactMode)
        {
            mainMenu.Visible = !isCompactMode;
        }

        /// <summary>
        /// The presenter disables the locked commands itself.
        /// </summary>
        public void SetLocked(bool locked)
        {
        }

        // Mono lets a set Size go below MinimumSize (the View menu's 10 %); Windows clamps it
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, System.Math.Max(width, MinimumSize.Width), System.Math.Max(height, MinimumSize.Height), specified);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                trayIcon.Dispose();
            base.Dispose(disposing);
        }
    }
}
