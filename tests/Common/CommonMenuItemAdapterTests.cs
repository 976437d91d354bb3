/*
 * Checks that one MenuItemAdapter tree builds both a ToolStripMenuItem and a context MenuItem from
 * the same children. It checks that later changes to a child's Checked, Enabled and Text reach
 * both shapes. It also checks that a click on the context item hands the handler the child's
 * ToolStripItem as sender.
 */
namespace Mars.Tests.Common
{
    using System.Windows.Forms;
    using Mars.Common.Controls;
    using Xunit;

    public class CommonMenuItemAdapterTests
    {
        [Fact]
        public void ChangesReachBothShapesAndContextClickSendsToolStripItem()
        {
            object sender = null;
            var child = new MenuItemAdapter("Child", null, (s, e) => sender = s) { Checked = true };
            var root = new MenuItemAdapter("Root") { Items = { child, new MenuItemSeparator() } };

            var strip = (ToolStripMenuItem)root.GetToolStripItem();
            // The strip item is built once and then kept, so a second call gives the same
            // instance.
            Assert.Same(strip, root.GetToolStripItem());
            Assert.Equal(2, strip.DropDownItems.Count);
            Assert.IsType<ToolStripSeparator>(strip.DropDownItems[1]);

            var context = root.GetMenuItem();
            Assert.Equal(new[] { "Child", "-" }, new[] { context.MenuItems[0].Text, context.MenuItems[1].Text });
            var contextChild = context.MenuItems[0];
            Assert.True(contextChild.Checked);

            child.Checked = false;
            child.Enabled = false;
            child.Text = "Renamed";
            var stripChild = (ToolStripMenuItem)strip.DropDownItems[0];
            Assert.False(stripChild.Checked || contextChild.Checked || stripChild.Enabled || contextChild.Enabled);
            Assert.Equal("Renamed", stripChild.Text);
            Assert.Equal("Renamed", contextChild.Text);

            // The click starts in the context menu, yet the handler gets the strip item as its
            // sender.
            contextChild.PerformClick();
            Assert.Same(child.GetToolStripItem(), sender);
        }
    }
}
