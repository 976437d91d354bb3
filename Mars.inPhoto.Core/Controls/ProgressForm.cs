namespace Mars.inPhoto.Core.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A small bordered box shown as a child of the live view, with its Text in the middle.
    /// </summary>
    public class ProgressForm : UserControl
    {
        public ProgressForm()
        {
            this.Size = new Size(220, 60);
            this.BackColor = SystemColors.Info;
            this.ForeColor = SystemColors.InfoText;
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
