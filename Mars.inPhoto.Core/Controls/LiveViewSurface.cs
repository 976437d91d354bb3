namespace Mars.inPhoto.Core.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Mars.Common.Controls;

    /// <summary>
    /// Draws the live frame scaled into its bounds keeping the aspect, then the overlay over it.
    /// Owns the image: a replaced one is disposed.
    /// </summary>
    public class LiveViewSurface : Control
    {
        private Bitmap image;

        private DrawOverlay overlay;

        public LiveViewSurface()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// When set, the control takes the size of each new image.
        /// </summary>
        public bool IsAutoresizable { get; set; }

        public Bitmap Image
        {
            get
            {
                return this.image;
            }
            set
            {
                var old = this.image;
                this.image = value;
                if (old != null && old != value)
                {
                    old.Dispose();
                }
                if (this.IsAutoresizable && value != null)
                {
                    this.Size = value.Size;
                }
                this.Invalidate();
            }
        }

        public void SetOverlay(DrawOverlay overlay)
        {
            this.overlay = overlay;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bounds = this.ClientRectangle;
            if (this.image != null)
            {
                // E.g. a 640x480 frame in 400x400 gives 400x300 at (0,50).
                double scale = Math.Min((double)bounds.Width / this.image.Width, (double)bounds.Height / this.image.Height);
                var size = new Size((int)(this.image.Width * scale), (int)(this.image.Height * scale));
                bounds = new Rectangle(new Point((bounds.Width - size.Width) / 2, (bounds.Height - size.Height) / 2), size);
                e.Graphics.DrawImage(this.image, bounds);
            }
            if (this.overlay != null)
            {
                this.overlay(e.Graphics, bounds);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Image = null;
            }
            base.Dispose(disposing);
        }
    }
}
