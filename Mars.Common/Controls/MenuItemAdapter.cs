/*
 * Keeps one menu definition usable both in a ToolStrip menu and in a classic context menu. The
 * ToolStripItem is made once and holds the text, check, enable and shortcut state. GetMenuItem
 * builds a fresh MenuItem tree from that state on each call and remembers the newest, so the Text,
 * Checked and Enabled setters update it as well. Sub-items live in Items and are copied into
 * either shape on request. Clicks in the context shape call the same handler as the ToolStrip
 * item, with the ToolStrip item as sender.
 */
namespace Mars.Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// One menu item shown both as a ToolStripItem (main menu) and as a MenuItem (context menu).
    /// The ToolStripItem holds the state; the last MenuItem made follows its changes.
    /// </summary>
    public class MenuItemAdapter
    {
        private readonly ToolStripItem item;
        private readonly EventHandler click;
        /// <summary>
        /// Only the latest MenuItem is tracked; earlier ones stop following changes.
        /// </summary>
        private MenuItem menuItem;

        public MenuItemAdapter(string text) : this(text, null, null)
        {
        }

        /// <summary>
        /// The item has no text here; ContextMenuText can give its context-menu caption.
        /// </summary>
        public MenuItemAdapter(Image image) : this(null, image, null)
        {
        }

        public MenuItemAdapter(string text, Image image, EventHandler click) : this(new ToolStripMenuItem(text, image, click))
        {
            // Kept for the context-menu shape only; the ToolStripMenuItem already got the handler
            // in its constructor.
            this.click = click;
        }

        protected MenuItemAdapter(ToolStripItem item)
        {
            this.item = item;
            this.Items = new List<MenuItemAdapter>();
        }

        public List<MenuItemAdapter> Items { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// Text of the context-menu shape where the item shows an image only.
        /// </summary>
        public string ContextMenuText { get; set; }

        public string Text
        {
            get { return this.item.Text; }
            set
            {
                this.item.Text = value;
                if (this.menuItem != null)
                {
                    // ContextMenuText, when set, takes the place of the text in the context-menu
                    // shape.
                    this.menuItem.Text = this.ContextMenuText ?? value;
                }
            }
        }

        public bool Checked
        {
            // MenuStripItem casts to ToolStripMenuItem, so Checked and the shortcut members throw
            // InvalidCastException on an adapter built around another item type, such as a
            // separator.
            get { return this.MenuStripItem.Checked; }
            set
            {
                this.MenuStripItem.Checked = value;
                if (this.menuItem != null)
                {
                    this.menuItem.Checked = value;
                }
            }
        }

        public bool Enabled
        {
            get { return this.item.Enabled; }
            set
            {
                this.item.Enabled = value;
                if (this.menuItem != null)
                {
                    this.menuItem.Enabled = value;
                }
            }
        }

        public Keys ShortcutKeys
        {
            get { return this.MenuStripItem.ShortcutKeys; }
            set { this.MenuStripItem.ShortcutKeys = value; }
        }

        public string ShortcutKeyDisplayString
        {
            get { return this.MenuStripItem.ShortcutKeyDisplayString; }
            set { this.MenuStripItem.ShortcutKeyDisplayString = value; }
        }

        public ToolStripItemAlignment Alignment
        {
            get { return this.item.Alignment; }
            set { this.item.Alignment = value; }
        }

        public ContentAlignment ImageAlign
        {
            get { return this.item.ImageAlign; }
            set { this.item.ImageAlign = value; }
        }

        public TextImageRelation TextImageRelation
        {
            get { return this.item.TextImageRelation; }
            set { this.item.TextImageRelation = value; }
        }

        private ToolStripMenuItem MenuStripItem
        {
            get { return (ToolStripMenuItem)this.item; }
        }

        /// <summary>
        /// The same item every call, with Items mirrored into its drop-down.
        /// </summary>
        public ToolStripItem GetToolStripItem()
        {
            var menu = this.item as ToolStripMenuItem;
            // The drop-down is rebuilt from Items only when the counts differ; changes to Items
            // that keep the count are not mirrored.
            if (menu != null && menu.DropDownItems.Count != this.Items.Count)
            {
                menu.DropDownItems.Clear();
                // Each child returns its one ToolStripItem, so a rebuild moves the same instances
                // into the drop-down.
                menu.DropDownItems.AddRange(this.Items.Select(x => x.GetToolStripItem()).ToArray());
            }

            return this.item;
        }

        /// <summary>
        /// A new MenuItem, with sub-items, every call.
        /// </summary>
        public virtual MenuItem GetMenuItem()
        {
            // Children are built first, each recording its own newest MenuItem, so the whole tree
            // follows later changes.
            this.menuItem = new MenuItem(this.ContextMenuText ?? this.Text, this.Items.Select(x => x.GetMenuItem()).ToArray())
                            {
                                Checked = this.Checked,
                                Enabled = this.Enabled
                            };
            // The cast keeps the Keys number; IsDefined drops combinations that match no Shortcut
            // member, so those show no shortcut in the context menu.
            var shortcut = (Shortcut)this.ShortcutKeys;
            if (shortcut != Shortcut.None && Enum.IsDefined(typeof(Shortcut), shortcut))
            {
                this.menuItem.Shortcut = shortcut;
            }

            if (this.click != null)
            {
                // The ToolStrip item is passed as sender, so a handler sees the same sender from
                // either menu.
                this.menuItem.Click += (s, e) => this.click(this.item, e);
            }

            return this.menuItem;
        }
    }

    public class MenuItemSeparator : MenuItemAdapter
    {
        public MenuItemSeparator() : base(new ToolStripSeparator())
        {
        }

        /// <summary>
        /// A MenuItem with the text "-" draws as a separator; a new one is made on each call and is
        /// not tracked.
        /// </summary>
        public override MenuItem GetMenuItem()
        {
            return new MenuItem("-");
        }
    }
}
