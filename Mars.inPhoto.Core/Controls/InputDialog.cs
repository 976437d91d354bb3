/*
 * Builds a throwaway fixed-size modal dialog around an input control and reports whether it closed
 * with OK. ShowDialog wraps a TextBox and returns its text. Other callers pass their own control
 * to Show and read its value afterwards.
 */
namespace Mars.inPhoto.Core.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    using Mars.inPhoto.Core.Properties;

    public static class InputDialog
    {
        public static bool ShowDialog(string title, string description, out string input)
        {
            using (var box = new TextBox())
            {
                bool result = Show(title, description, box);
                // input is assigned even on Cancel, so callers must check the returned flag before
                // using the text.
                input = box.Text;
                return result;
            }
        }

        /// <summary>
        /// A modal box with the description above the input control and OK / Cancel below; true on OK.
        /// </summary>
        internal static bool Show(string title, string description, Control input)
        {
            using (var form = new Form())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new Size(320, 110);

                var label = new Label { Text = description, Bounds = new Rectangle(10, 10, 300, 20) };
                input.Bounds = new Rectangle(10, 35, 300, 20);
                var ok = new Button { Text = Resources.Dlg_Ok, DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 75, 75, 25) };
                var cancel = new Button { Text = Resources.Dlg_Cancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 75, 75, 25) };
                form.Controls.AddRange(new[] { label, input, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                // Enter and Escape close the form through AcceptButton and CancelButton. Closing
                // from the title bar gives Cancel, which returns false.
                bool result = form.ShowDialog() == DialogResult.OK;
                // Disposing the form also disposes its child controls. Removing the caller's
                // control first keeps it alive, so its value can still be read after Show returns
                // and the caller's own using can dispose it.
                form.Controls.Remove(input);
                return result;
            }
        }
    }
}
