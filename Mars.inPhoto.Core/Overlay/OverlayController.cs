namespace Mars.inPhoto.Core.Overlay
{
    using System.Drawing;

    using Mars.Common.Controls;

    /// <summary>
    /// One overlay at a time: selecting the active one again turns it off, the other one replaces it.
    /// </summary>
    public class OverlayController
    {
        private readonly IHasOverlay target;

        private DrawOverlay current;

        public OverlayController(IHasOverlay target)
        {
            this.target = target;
        }

        public void SelectGrid()
        {
            this.Select(DrawGrid);
        }

        public void SelectCrossHair()
        {
            this.Select(DrawCrossHair);
        }

        private void Select(DrawOverlay overlay)
        {
            this.current = this.current == overlay ? null : overlay;
            this.target.SetOverlay(this.current);
        }

        /// <summary>
        /// Rule of thirds: two lines each way at a third and two thirds.
        /// </summary>
        private static void DrawGrid(Graphics g, Rectangle bounds)
        {
            for (int i = 1; i < 3; i++)
            {
                int x = bounds.Left + bounds.Width * i / 3;
                int y = bounds.Top + bounds.Height * i / 3;
                g.DrawLine(Pens.White, x, bounds.Top, x, bounds.Bottom);
                g.DrawLine(Pens.White, bounds.Left, y, bounds.Right, y);
            }
        }

        private static void DrawCrossHair(Graphics g, Rectangle bounds)
        {
            int x = bounds.Left + bounds.Width / 2;
            int y = bounds.Top + bounds.Height / 2;
            int arm = System.Math.Min(bounds.Width, bounds.Height) / 10;
            g.DrawLine(Pens.White, x - arm, y, x + arm, y);
            g.DrawLine(Pens.White, x, y - arm, x, y + arm);
        }
    }
}
