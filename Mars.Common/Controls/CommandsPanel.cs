/*
 * Lays out large, left-aligned buttons in a scrolling panel, one below another at the full inner
 * width. Every add, show, hide or layout pass runs RepositionButtons, which walks the visible
 * CommandLink children in control order and places each under the previous one, separated by the
 * top padding. The panel keeps one style flag, applies it to each new button, and pushes it to all
 * existing buttons when it changes.
 */
namespace Mars.Common.Controls
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A large button; HeaderText is its caption.
    /// </summary>
    public class CommandLink : Button
    {
        public CommandLink()
        {
            this.Font = new Font(this.Font.FontFamily, 11f);
            this.Height = 40;
            this.TextAlign = ContentAlignment.MiddleLeft;
        }

        public string HeaderText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }

    /// <summary>
    /// Holds one button's caption, click handler and setup action, matching AddPanelButton's
    /// parameters.
    /// </summary>
    public class ButtonInfo
    {
        public ButtonInfo(string caption, EventHandler handler, Action<CommandLink> configure)
        {
            this.Caption = caption;
            this.Handler = handler;
            this.Configure = configure;
        }

        public string Caption { get; private set; }

        public EventHandler Handler { get; private set; }

        public Action<CommandLink> Configure { get; private set; }
    }

    /// <summary>
    /// Stacks command buttons top-down.
    /// </summary>
    public class CommandsPanel : Panel
    {
        private bool borderedButtons;

        public CommandsPanel()
        {
            this.AutoScroll = true;
            this.Padding = new Padding(4);
        }

        /// <summary>
        /// Bordered buttons (touch screens) or flat ones.
        /// </summary>
        public bool BorderedButtons
        {
            get { return this.borderedButtons; }
            set
            {
                this.borderedButtons = value;
                foreach (var button in this.Controls.OfType<CommandLink>())
                {
                    this.ApplyStyle(button);
                }
            }
        }

        public CommandLink AddPanelButton(string caption, EventHandler handler, Action<CommandLink> configure)
        {
            var button = new CommandLink { HeaderText = caption };
            this.ApplyStyle(button);
            button.Click += handler;
            this.Controls.Add(button);
            // Configure runs after the button is styled and added, so it can override the style or
            // height, and RepositionButtons then uses the height it set.
            if (configure != null)
            {
                configure(button);
            }

            this.RepositionButtons();
            return button;
        }

        public void HideButtons(CommandLink[] buttons)
        {
            Array.ForEach(buttons, x => x.Visible = false);
            this.RepositionButtons();
        }

        public void ShowButtons(CommandLink[] buttons)
        {
            Array.ForEach(buttons, x => x.Visible = true);
            this.RepositionButtons();
        }

        public void RepositionButtons()
        {
            // AutoScrollPosition.Y is zero or negative, so adding it shifts the buttons up by the
            // scrolled distance.
            var top = this.Padding.Top + this.AutoScrollPosition.Y;
            // Buttons span the client width minus the left and right padding.
            var width = this.ClientSize.Width - this.Padding.Horizontal;
            foreach (var button in this.Controls.OfType<CommandLink>().Where(x => x.Visible))
            {
                button.SetBounds(this.Padding.Left, top, width, button.Height);
                // Hidden buttons are skipped, so hiding one closes its gap and showing it opens
                // the gap again.
                top += button.Height + this.Padding.Top;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.RepositionButtons();
        }

        private void ApplyStyle(CommandLink button)
        {
            button.FlatStyle = this.borderedButtons ? FlatStyle.Standard : FlatStyle.Flat;
            // Flat buttons get no border.
            button.FlatAppearance.BorderSize = this.borderedButtons ? 1 : 0;
        }
    }
}
