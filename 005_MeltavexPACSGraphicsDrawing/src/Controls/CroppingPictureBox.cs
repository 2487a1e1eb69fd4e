/*
 * A PictureBox that shows an image stretched to the control and lets the user mark a crop
 * rectangle with the mouse, then hands out that region as a bitmap or as a thumbnail of fixed
 * height. The rectangle lives in _points as four corners in control coordinates, each clamped to
 * the control size. Mouse down either starts a new rectangle or, when the cursor is near an edge
 * or corner, locks that part for dragging. Mouse moves then rebuild or move the corners and set
 * _thumbChanged. The next paint draws the dashed outline and raises _updateDrag once, so listeners
 * can refresh a preview. SetImageToCrop supplies the image and resets the rectangle, and each
 * resize rescales the display from that stored image.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class CroppingPictureBox : PictureBox
    {
        /// <summary>
        /// Raised from UpdateThumb, during paint or SetInitialPoints, only when the rectangle has
        /// changed since the last time it was raised.
        /// </summary>
        public event EventHandler _updateDrag;

        private Boolean _squareOnly;
        /// <summary>
        /// Setting this re-creates the corner array at the current size, so all four corners become
        /// (0,0) until SetInitialPoints or a drag sets them again. When true, drawing always yields
        /// a square and only corners can be dragged.
        /// </summary>
        public bool SquareOnly
        {
            get { return _squareOnly; }
            set
            {
                _points.init(Size);
                _squareOnly = value;
            }
        }
        /// <summary>
        /// True from a mouse down away from the rectangle's edges until the next mouse up; while it
        /// is set, mouse moves redraw the rectangle from _start.
        /// </summary>
        private bool _drawing = false;
        /// <summary>
        /// True while the edge or corner picked on mouse down is being dragged; cleared on mouse
        /// up.
        /// </summary>
        private bool _lockDrag = true;

        /// <summary>
        /// Anchor for drawing: the mouse-down point, or the corner that GetCursorPos last found
        /// under the cursor.
        /// </summary>
        private Point _start = Point.Empty;
        /// <summary>
        /// Latest mouse position; SetLines clamps it to the control before using it.
        /// </summary>
        private Point _end = Point.Empty;

        /// <summary>
        /// Image as given to SetImageToCrop; the displayed Image is rescaled from it on every
        /// resize.
        /// </summary>
        private Image _originalImage;

        /// <summary>
        /// Set whenever the rectangle changes; UpdateThumb clears it after raising _updateDrag.
        /// </summary>
        private Boolean _thumbChanged = false;

        /// <summary>
        /// The edges a drag moves, as rectPos bits; N means none.
        /// </summary>
        private rectPos _lockPos = rectPos.N;

        /// <summary>
        /// Edge bits, added together to form corner codes: top-left 5, top-right 9, bottom-right
        /// 10, bottom-left 6. DragLine tests single bits with &amp;, so a corner code moves both of
        /// its edges.
        /// </summary>
        private enum rectPos
        {
            N = 0,
            T = 1,
            B = 2,
            L = 4,
            R = 8,
        }

        /// <summary>
        /// Four corners in the order top-left, top-right, bottom-right, bottom-left, each clamped
        /// into maxSize by its setter. Because it is a struct held in a field, it is changed in
        /// place through _points.
        /// </summary>
        private struct rectPoints
        {            
            public Size maxSize;
            private Point[] pts;

            public void init()
            {
                init(new Size(1, 1));                
            }

            /// <summary>
            /// Replaces the corner array, so every corner resets to (0,0).
            /// </summary>
            public void init(Size size)
            {
                maxSize = size;
                pts = new Point[4];
                
            }

            public Point TopLeft
            {
                get { return pts[0]; }
                set
                {
                    // Only this setter allocates the array when it is missing; the other setters
                    // need it to exist already.
                    if (pts == null)
                        pts = new Point[4];
                    pts[0] = validPoint(value);
                }
            }

            public Point TopRight
            {
                get { return pts[1]; }
                set
                {
                    pts[1] = validPoint(value);
                }
            }

            public Point BottomRight
            {
                get { return pts[2]; }
                set
                {
                    pts[2] = validPoint(value);
                }
            }

            public Point BottomLeft
            {
                get { return pts[3]; }
                set
                {
                    pts[3] = validPoint(value);
                }
            }

            /// <summary>
            /// Called on resize: stores the new bound and re-clamps every corner to it.
            /// </summary>
            public void SetMaxSize(Size size)
            {
                maxSize = size;
                ManageAllPoints();
            }

            public void ManageAllPoints()
            {
                if (pts != null)
                {
                    for (int i = 0; i < pts.Count(); i++)
                        pts[i] = validPoint(pts[i]);

                    // If the left edge ends up at or past the last column, the left corners are
                    // pulled back to Width - 2 so the left edge stays before the last column; for
                    // width 200, a left X of 199 becomes 198. The same is done for the top edge
                    // with Height.
                    if (pts[0].X >= maxSize.Width - 1)
                    {
                        pts[0].X = maxSize.Width - 2;
                        pts[3].X = maxSize.Width - 2;
                    }
                    if (pts[0].Y >= maxSize.Height - 1)
                    {
                        pts[0].Y = maxSize.Height - 2;
                        pts[1].Y = maxSize.Height - 2;
                    }
                }
            }

            /// <summary>
            /// Clamps a point into the bound: negative coordinates become 1, and coordinates at or
            /// past the size become size - 1. With maxSize 200x100, (-3, 150) becomes (1, 99).
            /// </summary>
            public Point validPoint(Point p)
            {
                Point res = new Point(p.X, p.Y);
                if (p.X < 0)
                    res.X = 1;
                if (p.X >= maxSize.Width)
                    res.X = maxSize.Width - 1;
                if (p.Y < 0)
                    res.Y = 1;
                if (p.Y >= maxSize.Height)
                    res.Y = maxSize.Height - 1;
                return res;
            }

            /// <summary>
            /// Width is taken from the top edge and height from the left edge, both measured from
            /// the top-left corner. The whole bound is returned only when no corner array exists.
            /// </summary>
            public Rectangle GetRectangle()
            {
                if (pts != null)
                    return new Rectangle(pts[0], new Size(pts[1].X - pts[0].X, pts[3].Y - pts[0].Y));
                else
                    return new Rectangle(Point.Empty, maxSize);
            }
        }

        /// <summary>
        /// Current crop rectangle in control coordinates.
        /// </summary>
        private rectPoints _points;

        private System.ComponentModel.IContainer components;

        public CroppingPictureBox()
        {
            InitializeComponent();
            this.Cursor = Cursors.Cross;
            // Sizes the corner bound to the control; until SetInitialPoints runs, all corners sit
            // at (0,0).
            _points.init(this.Size);
        }

        /// <summary>
        /// Raises _updateDrag at most once per change, and only when a handler is subscribed.
        /// </summary>
        private void UpdateThumb()
        {
            if (_updateDrag != null && _thumbChanged)
            {
                _updateDrag(this, new EventArgs());
                _thumbChanged = false;
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            System.Drawing.Graphics newGraphics = pe.Graphics;

            Pen cropPen = new Pen(new SolidBrush(Color.Red));
            cropPen.DashStyle = DashStyle.Dash;

            DrawLines(newGraphics);

            // Runs after the outline is drawn, so subscribers are notified once per repaint that
            // follows a change.
            UpdateThumb();
        }

        /// <summary>
        /// Draws the outline from corner to corner rather than from GetRectangle, so it shows the
        /// four points as they are stored.
        /// </summary>
        private void DrawLines(System.Drawing.Graphics g)
        {
            Rectangle rect = _points.GetRectangle();

            Pen cropPen = new Pen(new SolidBrush(Color.Red));
            cropPen.DashStyle = DashStyle.Dash;

            g.DrawLine(cropPen, _points.TopLeft, _points.TopRight);
            g.DrawLine(cropPen, _points.TopRight, _points.BottomRight);
            g.DrawLine(cropPen, _points.BottomRight, _points.BottomLeft);
            g.DrawLine(cropPen, _points.BottomLeft, _points.TopLeft);            
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Rescales from _originalImage so the displayed Image keeps matching the control size
            // and the rectangle's coordinates, then re-clamps the corners to the new size.
            if (Image != null)
                Image = new Bitmap(_originalImage, this.Size);
            _points.SetMaxSize(Size);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Near an edge or corner, lock it for dragging; GetCursorPos also moves _start to a
            // corner it hits. Anywhere else, start a new rectangle anchored at the click.
            rectPos pos = GetCursorPos(this.PointToClient(Cursor.Position));
            if (pos == rectPos.N)
            {
                _drawing = true;
                _points.TopLeft = e.Location;
                _start = e.Location;
            }
            else
            {
                _lockDrag = true;
                _lockPos = pos;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Left-button move while drawing: rebuild the rectangle from _start to the cursor, and
            // force a square while Shift is held.
            if ((e.Button == MouseButtons.Left) & (_drawing))
            {
                _end = e.Location;

                SetLines(ModifierKeys == Keys.Shift);
 
                this.Invalidate();

                _thumbChanged = true;
            }
            else
            {
                _end = e.Location;
                // Left-button move with a locked edge or corner: keep its cursor and move it.
                // Otherwise, only update the cursor to show what lies under it.
                if ((e.Button == MouseButtons.Left) & (_lockDrag))
                {
                    SetCursor(_lockPos);
                    DragLine();

                    _thumbChanged = true;
                }
                else
                {
                    rectPos pos = GetCursorPos(this.PointToClient(Cursor.Position));
                    SetCursor(pos);
                }
            }
        }

        /// <summary>
        /// Ends any draw or drag, so the next mouse down decides the mode again.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            _drawing = false;
            _lockDrag = false;
            _lockPos = rectPos.N;
        }

        /// <summary>
        /// Crops the displayed, control-sized Image, so the rectangle's control coordinates map
        /// straight onto its pixels. If Clone rejects the rectangle, the user sees a message and
        /// gets the whole displayed image instead.
        /// </summary>
        public Bitmap GetCroppedImage()
        {
            Bitmap orig = new Bitmap(Image);
            try
            {
                return orig.Clone(_points.GetRectangle(), orig.PixelFormat);
            }
            catch (Exception exc)
            {
                MessageBox.Show(@"Cropping area should be wthin picture", "Error: " + exc.Message);
            }
            return new Bitmap(Image);
        }

        /// <summary>
        /// Scales the crop to the given height and keeps its aspect ratio: a 200x100 crop at height
        /// 48 gives a ratio of 100/48 ≈ 2.08 and a width of 96. Width never drops below 1.
        /// </summary>
        public Bitmap GetCroppedThumbnail(int height)
        {
            int newHeight = height;

            Bitmap newImage = new Bitmap(GetCroppedImage());
            using (Bitmap orig = GetCroppedImage())
            {
                float ratio = (float)orig.Height / (float)newHeight;
                int width = (int)(orig.Width / ratio);
                width = (width > 0) ? width : 1;
                using (newImage = new Bitmap(orig, width, newHeight))
                {
                    // The scaled bitmap is copied through a BMP stream, so the returned bitmap is
                    // a separate object from the one disposed when this using block ends.
                    MemoryStream ms = new MemoryStream();
                    newImage.Save(ms, ImageFormat.Bmp);
                    newImage = new Bitmap(ms);
                }
            }
            return newImage;
        }

        /// <summary>
        /// Finds what the point is near, within 5 pixels. Corners are checked first, by
        /// straight-line distance to each corner. Then each side is checked by distance to the line
        /// through it, and a side counts only when the point lies strictly between that side's
        /// ends. A corner hit also sets _start to that corner. With top-left (10,10) and top-right
        /// (110,10), the point (50,13) lies 3 from the top line and between X 10 and 110, so T is
        /// returned.
        /// </summary>
        private rectPos GetCursorPos(Point loc)
        {
            int d = 5; // delta of snapping point for cursor
            Point[] pts = { _points.TopLeft,  _points.TopRight,  
                            _points.BottomRight,  _points.BottomLeft, _points.TopLeft };

            // check points
            if (Math.Sqrt(Math.Pow((loc.X - pts[0].X), 2) + Math.Pow((loc.Y - pts[0].Y), 2)) < d) { _start = _points.TopLeft; return rectPos.N + 1 + 4; }
            if (Math.Sqrt(Math.Pow((loc.X - pts[1].X), 2) + Math.Pow((loc.Y - pts[1].Y), 2)) < d) { _start = _points.TopRight; return rectPos.N + 1 + 8; }
            if (Math.Sqrt(Math.Pow((loc.X - pts[2].X), 2) + Math.Pow((loc.Y - pts[2].Y), 2)) < d) { _start = _points.BottomRight; return rectPos.N + 2 + 8; }
            if (Math.Sqrt(Math.Pow((loc.X - pts[3].X), 2) + Math.Pow((loc.Y - pts[3].Y), 2)) < d) { _start = _points.BottomLeft; return rectPos.N + 2 + 4; }

            // check sides
            if ((Math.Abs((pts[1].X - pts[0].X) * (pts[0].Y - loc.Y) - (pts[0].X - loc.X) * (pts[1].Y - pts[0].Y)) / Math.Sqrt(Math.Pow((pts[1].X - pts[0].X), 2) + Math.Pow((pts[1].Y - pts[0].Y), 2))) < d)
                if (loc.X > _points.TopLeft.X)
                    if (loc.X < _points.TopRight.X)
                        return rectPos.T;

            if ((Math.Abs((pts[2].X - pts[1].X) * (pts[1].Y - loc.Y) - (pts[1].X - loc.X) * (pts[2].Y - pts[1].Y)) / Math.Sqrt(Math.Pow((pts[2].X - pts[1].X), 2) + Math.Pow((pts[2].Y - pts[1].Y), 2))) < d)
                if (loc.Y > _points.TopLeft.Y)
                    if (loc.Y < _points.BottomLeft.Y)
                        return rectPos.R;

            if ((Math.Abs((pts[3].X - pts[2].X) * (pts[2].Y - loc.Y) - (pts[2].X - loc.X) * (pts[3].Y - pts[2].Y)) / Math.Sqrt(Math.Pow((pts[3].X - pts[2].X), 2) + Math.Pow((pts[3].Y - pts[2].Y), 2))) < d)
                if (loc.X > _points.TopLeft.X)
                    if (loc.X < _points.TopRight.X)
                        return rectPos.B;

            if ((Math.Abs((pts[4].X - pts[3].X) * (pts[3].Y - loc.Y) - (pts[3].X - loc.X) * (pts[4].Y - pts[3].Y)) / Math.Sqrt(Math.Pow((pts[4].X - pts[3].X), 2) + Math.Pow((pts[4].Y - pts[3].Y), 2))) < d)
                if (loc.Y > _points.TopLeft.Y)
                    if (loc.Y < _points.BottomLeft.Y)
                        return rectPos.L;
            return rectPos.N;
        }

        /// <summary>
        /// Stores the source, shows it stretched to the control size and resets the rectangle.
        /// </summary>
        public void SetImageToCrop(Image bitmap)
        {
            _originalImage = bitmap;
            Image = new Bitmap(bitmap, this.Size);
            SetInitialPoints();
        }

        public void SetInitialPoints()
        {
            // Without SquareOnly the rectangle covers the whole control; the setters clamp Width
            // and Height to Width - 1 and Height - 1.
            Point pt1 = new Point(0, 0);
            Point pt2 = new Point(Width, 0);
            Point pt3 = new Point(Width, Height);
            Point pt4 = new Point(0, Height);
            // The square is centred and its side equals the shorter dimension. A 300x200 control
            // gives dw 50 and dh 0, so the corners are (50,0), (250,0), (250,200) and (50,200)
            // before clamping.
            if (SquareOnly)
            {
                int h = Height;
                int w = Width;
                int dw = (w - h > 0) ? (w - h) / 2 : 0;
                int dh = (h - w > 0) ? (h - w) / 2 : 0;
                pt1 = new Point(dw, dh);
                pt2 = new Point(Width - dw, dh);
                pt3 = new Point(Width - dw, Height - dh);
                pt4 = new Point(dw, Height - dh);
            }
            _points.TopLeft = pt1;
            _points.TopRight = pt2;
            _points.BottomRight = pt3;
            _points.BottomLeft = pt4;
            // Marked as changed and announced at once, so a preview is built straight away.
            _thumbChanged = true;
            UpdateThumb();
        }

        /// <summary>
        /// First clamps _end into 0..Width and 0..Height. A square takes its side from the shorter
        /// drag axis and grows from _start toward the cursor. A free rectangle spans _start and
        /// _end, with each side at least 1. In square mode, _start (10,10) and _end (0,30) give
        /// deltas -10 and 10 with side 10, so the top-left corner is (0,10).
        /// </summary>
        private void SetLines(Boolean isSquare)
        {
            _end.X = (_end.X > 0) ? _end.X : 0;
            _end.X = (_end.X < Size.Width) ? _end.X : Size.Width;
            _end.Y = (_end.Y > 0) ? _end.Y : 0;
            _end.Y = (_end.Y < Size.Height) ? _end.Y : Size.Height;

            if (isSquare | SquareOnly)
            {
                int[] delta = GetDeltas(_start, _end);
                _points.TopLeft = new Point(Math.Min(_start.X, _start.X + delta[2]), Math.Min(_start.Y, _start.Y + delta[3]));
                _points.TopRight = new Point(_points.TopLeft.X + delta[4], _points.TopLeft.Y);
                _points.BottomRight = new Point(_points.TopLeft.X + delta[4], _points.TopLeft.Y + delta[4]);
                _points.BottomLeft = new Point(_points.TopLeft.X, _points.TopLeft.Y + delta[4]);
            }
            else
            {
                int dx = (Math.Abs(_start.X - _end.X) > 0) ? Math.Abs(_start.X - _end.X) : 1;
                int dy = (Math.Abs(_start.Y - _end.Y) > 0) ? Math.Abs(_start.Y - _end.Y) : 1;
                _points.TopLeft = new Point(Math.Min(_start.X, _end.X), Math.Min(_start.Y, _end.Y));
                _points.TopRight = new Point(_points.TopLeft.X + dx, _points.TopLeft.Y);
                _points.BottomRight = new Point(_points.TopLeft.X + dx, _points.TopLeft.Y + dy);
                _points.BottomLeft = new Point(_points.TopLeft.X, _points.TopLeft.Y + dy);
            }
        }

        // return: deltaX, deltaY, square deltaX, square deltaY, square side
        private int[] GetDeltas(Point start, Point end)
        {
            // A zero difference becomes 1, so the side is never 0. The longer axis is shortened to
            // the length of the shorter one and keeps its sign. From (10,10) to (40,20), the raw
            // deltas are 30 and 10, the square deltas are 10 and 10, and the side is 10.
            int[] delta = new int[5];
            
            int dx = (end.X - start.X);
            dx = (Math.Abs(dx) > 0) ? dx : 1;
            int dy = (end.Y - start.Y);
            dy = (Math.Abs(dy) > 0) ? dy : 1;

            delta[0] = dx;
            delta[1] = dy;
            if (Math.Abs(dx) > Math.Abs(dy))
                dx = Math.Sign(dx) * Math.Abs(dy);
            else
                dy = Math.Sign(dy) * Math.Abs(dx);
            delta[2] = dx;
            delta[3] = dy;
            delta[4] = Math.Min(Math.Abs(dx), Math.Abs(dy));

            return delta;
        }

        private void SetCursor(rectPos pos)
        {
            // corners
            if (pos == (rectPos.N + 1 + 4))
                this.Cursor = Cursors.PanNW;
            else if (pos == (rectPos.N + 1 + 8))
                this.Cursor = Cursors.PanNE;
            else if (pos == (rectPos.N + 2 + 8))
                this.Cursor = Cursors.PanSE;
            else if (pos == (rectPos.N + 2 + 4))
                this.Cursor = Cursors.PanSW;
            else
            {
                // border
                if (!_squareOnly)
                {
                    // Edge cursors are shown only without SquareOnly, because square-mode dragging
                    // moves corners alone; anything else gets the cross.
                    if (pos == rectPos.T)
                        this.Cursor = Cursors.PanNorth;
                    else if (pos == rectPos.R)
                        this.Cursor = Cursors.PanEast;
                    else if (pos == rectPos.B)
                        this.Cursor = Cursors.PanSouth;
                    else if (pos == rectPos.L)
                        this.Cursor = Cursors.PanWest;
                    else
                        this.Cursor = Cursors.Cross;
                }
                else
                    this.Cursor = Cursors.Cross;
            }
        }

        private void DragLine()
        {
 
            // In square mode, positions outside (0, Width] by (0, Height] are ignored. Only the
            // dragged corner moves, the opposite corner stays fixed, and the two neighbouring
            // corners follow it. A move happens only while the cursor stays on the dragged
            // corner's side of the opposite corner.
            if(_squareOnly)
            {
                if(_end.Y <= 0 | _end.Y > Height | _end.X <= 0 | _end.X > Width)
                    return;

                if(_lockPos == (rectPos.N + 1 + 4))
                {
                    if(_end.Y < _points.BottomRight.Y & _end.X < _points.BottomRight.X)
                    {
                        // Dragging top-left with bottom-right at (100,100) to (60,80): the deltas
                        // -40 and -20 become -20 and -20, so top-left moves to (80,80).
                        int[] delta = GetDeltas(_points.BottomRight, _end);
                        _points.TopLeft = new Point(_points.BottomRight.X + delta[2], _points.BottomRight.Y + delta[3]);
                        _points.TopRight = new Point(_points.TopRight.X, _points.TopLeft.Y);
                        _points.BottomLeft = new Point(_points.TopLeft.X, _points.BottomLeft.Y);
                    }                        
                }
                else if(_lockPos == (rectPos.N + 1 + 8))
                {
                    if(_end.Y < _points.BottomLeft.Y & _end.X > _points.BottomLeft.X)
                    {
                        int[] delta = GetDeltas(_points.BottomLeft, _end);
                        _points.TopRight = new Point(_points.BottomLeft.X + delta[2], _points.BottomLeft.Y + delta[3]);
                        _points.TopLeft = new Point(_points.TopLeft.X, _points.TopRight.Y);
                        _points.BottomRight = new Point(_points.TopRight.X, _points.BottomRight.Y);
                    }                                            
                }
                else if(_lockPos == (rectPos.N + 2 + 8))
                {
                    if(_end.Y > _points.TopLeft.Y & _end.X > _points.TopLeft.X)
                    {
                        int[] delta = GetDeltas(_points.TopLeft, _end);
                        _points.BottomRight = new Point(_points.TopLeft.X + delta[2], _points.TopLeft.Y + delta[3]);
                        _points.BottomLeft = new Point(_points.BottomLeft.X, _points.BottomRight.Y);
                        _points.TopRight = new Point(_points.BottomRight.X, _points.TopRight.Y);
                    }                                                      
                }
                else if(_lockPos == (rectPos.N + 2 + 4))
                {                                
                    if(_end.Y > _points.TopRight.Y & _end.X < _points.TopRight.X)
                    {
                        int[] delta = GetDeltas(_points.TopRight, _end);
                        _points.BottomLeft = new Point(_points.TopRight.X + delta[2], _points.TopRight.Y + delta[3]);
                        _points.BottomRight = new Point(_points.BottomRight.X, _points.BottomLeft.Y);
                        _points.TopLeft = new Point(_points.BottomLeft.X, _points.TopLeft.Y);
                    }
                }
            }
            else
            {
                // Free mode: each bit in _lockPos moves one edge. An edge moves only while it
                // stays on its own side of the opposite edge, so the rectangle never turns inside
                // out.
                if ((_lockPos & rectPos.T) == rectPos.T)
                {
                    if (_end.Y < _points.BottomLeft.Y)
                    {
                        _points.TopLeft = new Point(_points.TopLeft.X, _end.Y);
                        _points.TopRight = new Point(_points.TopRight.X, _end.Y);
                    }
                }
                if ((_lockPos & rectPos.B) == rectPos.B)
                {
                    if (_end.Y > _points.TopLeft.Y)
                    {
                        _points.BottomLeft = new Point(_points.BottomLeft.X, _end.Y);
                        _points.BottomRight = new Point(_points.BottomRight.X, _end.Y);
                    }
                }
                if ((_lockPos & rectPos.L) == rectPos.L)
                {
                    if (_end.X < _points.TopRight.X)
                    {
                        _points.TopLeft = new Point(_end.X, _points.TopLeft.Y);                        
                        _points.BottomLeft = new Point(_end.X, _points.BottomLeft.Y);
                    }
                }
                if ((_lockPos & rectPos.R) == rectPos.R)
                {
                    if (_end.X > _points.TopLeft.X)
                    {
                        _points.TopRight = new Point(_end.X, _points.TopRight.Y);
                        _points.BottomRight = new Point(_end.X, _points.BottomRight.Y);
                    }
                }
            }

            // Repaints, so the outline follows the drag and, through UpdateThumb, so does the
            // preview.
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
