/*
 * Lets the user drag a rectangle, drawn on a WinForms control, by its eight handles to resize it
 * or by its interior to move it. SetControl must run before Enabled or Dispose, since both use the
 * attached control. A press picks the handle or the interior once; each mouse move applies the
 * pointer delta since the last event, keeps edges inside LimitRectangle and each side at least 12
 * pixels, raises Changed, and repaints. Releasing the button ends the drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageProcessorModule
{
    public class ResizableRectangle : IDisposable
    {
        /// <summary>
        /// Order matters: GetNodeSelectable returns the first value whose handle contains the
        /// point, and Draw walks every value. Move and None have no handle of their own.
        /// </summary>
        private enum PosSizableRect
        {
            UpMiddle,
            LeftMiddle,
            LeftBottom,
            LeftUp,
            RightUp,
            RightMiddle,
            RightBottom,
            BottomMiddle,
            Move,
            None
        }

        /// <summary>
        /// Handle squares are 6 pixels wide and centred on their point, so a corner at (100,50)
        /// gets Rectangle(97,47,6,6).
        /// </summary>
        private const int sizeNodeRect = 6;
        private Control mControl;
        private Rectangle rect;
        private bool mIsClick;
        private bool mMove;
        /// <summary>
        /// Pointer position from the previous mouse event, so each move applies only the step since
        /// then.
        /// </summary>
        private int oldX, oldY;

        public  event           EventHandler<EventArgs> Changed;
        private PosSizableRect  nodeSelected = PosSizableRect.None;

        private bool enabled = true;
        public ResizableRectangle(Rectangle initialRectangle)
        {
            rect = initialRectangle;
            mIsClick = false;
        }

        public void Dispose()
        {
            mControl.MouseDown -= mControl_MouseDown;
            mControl.MouseUp   -= mControl_MouseUp;
            mControl.MouseMove -= mControl_MouseMove;
            mControl.Paint     -= mControl_Paint;
        }

        /// <summary>
        /// Setting this replaces the rectangle without limit or size checks, without raising
        /// Changed and without repainting.
        /// </summary>
        public Rectangle Rectangle { get { return rect; } set { rect = value; } }
        /// <summary>
        /// Expressed in the control's client coordinates; SetControl sets it to the control's size
        /// at that moment.
        /// </summary>
        public Rectangle LimitRectangle { get; set; }

        public bool  Enabled
        {
            get { return enabled; }
            // Handlers are always removed before being re-added, so setting true repeatedly never
            // subscribes twice; setting false also stops painting.
            set
            {
                enabled = value;
                mControl.MouseDown -= mControl_MouseDown;
                mControl.MouseUp   -= mControl_MouseUp;
                mControl.MouseMove -= mControl_MouseMove;
                mControl.Paint     -= mControl_Paint;

                if (enabled)
                {
                    mControl.MouseDown += mControl_MouseDown;
                    mControl.MouseUp   += mControl_MouseUp;
                    mControl.MouseMove += mControl_MouseMove;
                    mControl.Paint     += mControl_Paint;
                }
            }
        }

        #region Mouse event
        private void mControl_Paint(object sender, PaintEventArgs e)
        {
            // Drawing errors are written to the console instead of escaping the Paint event.
            try
            {
                Draw(e.Graphics);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void mControl_MouseDown(object sender, MouseEventArgs e)
        {
            mIsClick = true;
            // The grabbed handle is fixed for the whole drag. mMove is set only for presses inside
            // the rectangle; it stays false for the outer half of a handle, which sticks out past
            // the edge.
            nodeSelected = PosSizableRect.None;
            nodeSelected = this.GetNodeSelectable(e.Location);
            if (rect.Contains(e.Location)) mMove = true;
            oldX = e.X;
            oldY = e.Y;
        }

        private void mControl_MouseUp(object sender, MouseEventArgs e)
        {
            mIsClick = false;
            mMove = false;
        }

        private void mControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor follows hovered handles even with no button pressed; the rectangle
            // changes only during a drag.
            this.ChangeCursor(e.Location);
            if (!mIsClick) return;
            this.TransformRectangle(e.Location);            
            mControl.Invalidate();
        }
        #endregion

        #region Draw rectangle
        private void Draw(Graphics g)
        {
            if (!enabled) return;
            g.DrawRectangle(Pens.Yellow, rect);
            foreach (PosSizableRect iPos in Enum.GetValues(typeof(PosSizableRect)))
            {
                var drawRect = this.GetRect(iPos);
                g.FillRectangle(Brushes.Black, drawRect);
                g.DrawRectangle(Pens.Yellow, drawRect);
            }
        }

        /// <summary>
        /// Attaching subscribes the mouse and paint handlers and raises Changed once so listeners
        /// can read the starting rectangle.
        /// </summary>
        public void SetControl(Control control)
        {
            mControl = control;
            Enabled = true;
            LimitRectangle = new Rectangle(0, 0, mControl.Width, mControl.Height);

            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        private void TransformRectangle(Point location)
        {
            var rectOld = rect;
            var deltaX = location.X - oldX;
            var deltaY = location.Y - oldY;

            // Each flag says whether that edge would stay inside LimitRectangle after the delta.
            // With limit (0,0,200,150), rect (10,10,50,50) and deltaY 95, the bottom would be 155,
            // so bottom is false and that axis is skipped for this step rather than clamped.
            var up = ((rect.Y + deltaY) >= LimitRectangle.Y);
            var left = ((rect.X + deltaX) >= LimitRectangle.X);
            var bottom = ((rect.Y + rect.Height + deltaY - LimitRectangle.Y) <= LimitRectangle.Height);
            var right = ((rect.X + rect.Width + deltaX - LimitRectangle.X) <= LimitRectangle.Width);

            switch (nodeSelected)
            {
                case PosSizableRect.LeftUp:
                    if (left)
                    {
                        rect.X += deltaX;
                        rect.Width -= deltaX;
                    }
                    if (up)
                    {
                        rect.Y += deltaY;
                        rect.Height -= deltaY;
                    }
                    break;
                case PosSizableRect.LeftMiddle:
                    if (left)
                    {
                        rect.X += deltaX;
                        rect.Width -= deltaX;
                    }
                    break;
                case PosSizableRect.LeftBottom:
                    if (left)
                    {
                        rect.Width -= deltaX;
                        rect.X += deltaX;
                    }
                    if (bottom) rect.Height += deltaY;
                    break;
                case PosSizableRect.BottomMiddle:
                    if (bottom) rect.Height += deltaY;
                    break;
                case PosSizableRect.RightUp:
                    if (right) rect.Width += deltaX;
                    if (up)
                    {
                        rect.Y += deltaY;
                        rect.Height -= deltaY;
                    }
                    break;
                case PosSizableRect.RightBottom:
                    if (right) rect.Width += deltaX;
                    if (bottom) rect.Height += deltaY;
                    break;
                case PosSizableRect.RightMiddle:
                    if (right) rect.Width += deltaX;
                    break;
                case PosSizableRect.UpMiddle:
                    if (up)
                    {
                        rect.Y += deltaY;
                        rect.Height -= deltaY;
                    }
                    break;
                case PosSizableRect.Move:
                    if (mMove)
                    {
                        // Per axis, the delta is dropped only if it moves toward an edge that
                        // would leave the limit, so a move can slide along a border.
                        deltaX = (deltaX < 0) ? ((left) ? deltaX : 0) : ((right) ?deltaX : 0);
                        deltaY = (deltaY < 0) ? ((up) ? deltaY : 0) : ((bottom) ? deltaY : 0);

                        rect.X += deltaX;
                        rect.Y += deltaY;
                    }
                    break;
            }

            // A step that makes either side smaller than 12 is undone on both axes. For example,
            // width 13 dragged 2 pixels narrower reverts the whole step.
            if ((rect.Width < 12) || (rect.Height < 12)) rect = rectOld;

            // Changed fires only when the rectangle actually differs from before this step.
            if ((rect != rectOld) && (Changed != null)) Changed(this, EventArgs.Empty);

            // Updated even when the step was rejected, so pointer motion made while blocked is not
            // replayed later.
            oldX = location.X;
            oldY = location.Y;
        }

        private Rectangle GetRect(PosSizableRect p)
        {
            switch (p)
            {
                case PosSizableRect.LeftUp:
                    return CreateRectSizableNode(rect.X, rect.Y);
                case PosSizableRect.LeftMiddle:
                    // Midpoints use integer division: height 51 at Y 20 puts this handle at Y 45.
                    return CreateRectSizableNode(rect.X, rect.Y + (rect.Height / 2));
                case PosSizableRect.LeftBottom:
                    return CreateRectSizableNode(rect.X, rect.Y + rect.Height);
                case PosSizableRect.BottomMiddle:
                    return CreateRectSizableNode(rect.X + (rect.Width / 2), rect.Y + rect.Height);
                case PosSizableRect.RightUp:
                    return CreateRectSizableNode(rect.X + rect.Width, rect.Y);
                case PosSizableRect.RightBottom:
                    return CreateRectSizableNode(rect.X + rect.Width, rect.Y + rect.Height);
                case PosSizableRect.RightMiddle:
                    return CreateRectSizableNode(rect.X + rect.Width, rect.Y + (rect.Height / 2));
                case PosSizableRect.UpMiddle:
                    return CreateRectSizableNode(rect.X + (rect.Width / 2), rect.Y);
                default:
                    return new Rectangle();
            }
        }

        private static Rectangle CreateRectSizableNode(int x, int y)
        {
            return new Rectangle(x - (sizeNodeRect / 2), y - (sizeNodeRect / 2), sizeNodeRect, sizeNodeRect);
        }
        #endregion

        #region Device with Cursor and Node in Rectangle
        private PosSizableRect GetNodeSelectable(Point p)
        {
            foreach (PosSizableRect iPos in Enum.GetValues(typeof(PosSizableRect)))
            {
                if (GetRect(iPos).Contains(p)) return iPos;
            }
            // GetRect returns an empty rectangle for Move, which contains no point, so Move is
            // only reached here, when the point lies inside the rectangle and on no handle.
            return (rect.Contains(p)) ? PosSizableRect.Move : PosSizableRect.None;
        }

        private void ChangeCursor(Point p)
        {
            mControl.Cursor = GetCursor(GetNodeSelectable(p));
        }

        /// <summary>
        /// Corners get diagonal resize cursors, edge midpoints get horizontal or vertical ones, and
        /// the interior gets the move cursor.
        /// </summary>
        private static Cursor GetCursor(PosSizableRect p)
        {
            switch (p)
            {
                case PosSizableRect.LeftUp:
                    return Cursors.SizeNWSE;
                case PosSizableRect.LeftMiddle:
                    return Cursors.SizeWE;
                case PosSizableRect.LeftBottom:
                    return Cursors.SizeNESW;
                case PosSizableRect.BottomMiddle:
                    return Cursors.SizeNS;
                case PosSizableRect.RightUp:
                    return Cursors.SizeNESW;
                case PosSizableRect.RightBottom:
                    return Cursors.SizeNWSE;
                case PosSizableRect.RightMiddle:
                    return Cursors.SizeWE;
                case PosSizableRect.UpMiddle:
                    return Cursors.SizeNS;
                case PosSizableRect.Move:
                    return Cursors.NoMove2D;
                default:
                    return Cursors.Default;
            }
        }
        #endregion
    }
}
