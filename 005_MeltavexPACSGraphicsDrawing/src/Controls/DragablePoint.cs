/*
 * Draggable marker drawn as a small square at Position, which is held in the unit space that
 * Drawing2D's TransformToClient scales to client pixels. A left-button drag raises update with the
 * current point and rebuilds the hit region. Setting Point refreshes the tooltip with the name and
 * coordinates. A double click asks a parent Curve2D to remove the point when it can move on both
 * axes, and CompareTo orders points by X.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Matrix = Meltavex.PACS.Graphics.Matrix;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class DragablePoint : Drawing2D, IComparable
    {

        #region variables

        /// <summary>
        /// Kept in unit space, not pixels; GetGraphicsPath turns it into client coordinates only
        /// when drawing or hit-testing.
        /// </summary>
        private PointF Position;

        public bool isMovableX;
        public bool isMovableY;

        private ToolTip _toolTip ;
        public bool _active = false;

        #endregion

        #region Properties

        public float X { get { return Position.X; } }
        public float Y { get { return Position.Y; } }
        public PointF Point { get { return Position; } set {
            if (Position != value)
            {
                Position = value;
                SetToolTip();
            }            
        } }
        protected override Cursor DefaultCursor { get { return Cursors.SizeAll; } }

        #endregion

        protected void SetToolTip()
        {            
            // Coordinates are shown with three decimals, for example "P1: 0.250, 0.750".
            this._toolTip.SetToolTip(this, "" + this.Name + ": " + Position.X.ToString("f3") + ", " + Position.Y.ToString("f3"));
        }

        #region Event

        public event updateEvent update;

        #endregion
        #region Operators

        public static implicit operator PointF(DragablePoint pt)
        {
            return pt.Position;
        }

        #endregion

        /// <summary>
        /// Half-extent of the drawn square in pixels. AddDrawing converts it to unit space, and
        /// initDragablePoint starts the control two pixels larger than this in each direction.
        /// </summary>
        public System.Drawing.Size size = new System.Drawing.Size(2, 2);

        #region Constructors
        public DragablePoint(string name, PointF point, Color color, bool movableX, bool movableY)
        {
            initDragablePoint(name, point, color, movableX, movableY);
        }
         
        public DragablePoint(PointF point)
        {
            initDragablePoint("", point, Color.Blue, true, true);
        }

        #endregion


        private void initDragablePoint(string name, PointF point, Color color, bool movableX, bool movableY) {
            this.Name = name;
            this.Padding = new Padding(0, 0, 0, 0);
            Position = point;
            this.ForeColor = color;
            isMovableX = movableX;
            isMovableY = movableY;            

            // With the default size of 2×2, the control starts at 4×4.
            this.Size = new Size(size.Width + 2, size.Height + 2);

            this._toolTip = new ToolTip();
            this._toolTip.ShowAlways = true;
            this._toolTip.AutomaticDelay = 10;
            this._toolTip.AutoPopDelay = 10000;
            this.SetToolTip();
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {            
            this.SuspendLayout();
            base.OnMouseMove(e);
            

            // Only left-button moves count as a drag. Handlers receive Point as it was before they
            // act, and the region is rebuilt only when at least one handler is subscribed.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (update != null) {
                    update(this, e, Point);
                    this.UpdateRegion();
                }
            }

            this.ResumeLayout();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Points fixed on either axis, and points whose parent is not a Curve2D, ignore double
            // clicks.
            if (isMovableX && isMovableY&& this.Parent != null && this.Parent is Curve2D)
                (this.Parent as Curve2D).RemovePoint(this);

        }

        

        protected override void AddDrawing(GraphicsPath gp)
        {
                // Dividing by the control size puts the half-extent in unit space. After
                // TransformToClient scales by Width and Height, the square always spans 2×size
                // pixels. Example: size 2 and Width 200 give factorX 0.01, a rectangle 0.02 wide
                // that becomes 4 pixels wide.
                float factorX = (float)size.Width / (float)this.Width;

                float factorY = (float)size.Height / (float)this.Height;

                gp.AddRectangle(new RectangleF(Position.X - factorX,
                    Position.Y - factorY, 2 * factorX, 2 * factorY));
        }
        protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
        {
            using (GraphicsPath gp = GetGraphicsPath())
            {
                var dotParams = renderer.NewDotParams();
                // Identity world and projection, plus an ortho view over 0..Width and Height..0,
                // let the path points, already in client pixels with y down, be drawn unchanged.
                dotParams.Renderer.WorldTransform = Matrix.Identity;
                dotParams.Renderer.ProjectionTransform = Matrix.Identity;
                dotParams.Renderer.ViewTransform = Matrix.OrthoOffCenterLH(0, this.Width, this.Height, 0, 0, 100);

                if (this._active)
                {
                    // The active highlight uses 8 as the fourth vertex component and is drawn
                    // first. The ForeColor pass with 4 is issued after it.
                    var bluedotparams = dotParams.Clone(true) as IDotParams;

                    bluedotparams.Color = PixelValue.FromArgb(Color.Aqua.ToArgb());
                    
                    bluedotparams.SetVertices4D(from p in gp.PathPoints select new Vector4(p.X, p.Y, 0, 8.0f));
                    renderer.Draw(bluedotparams);
                }
 
                dotParams.Color = PixelValue.FromArgb(this.ForeColor.ToArgb());
                dotParams.SetVertices4D(from p in gp.PathPoints select new Vector4(p.X, p.Y,  0,  4.0f));
                renderer.Draw(dotParams);              
            }
        }

        protected override void UpdateRegion()
        {
            using (GraphicsPath gp = GetGraphicsPath())
            {
                // Pen returns a new pen on every read, so disposing it here touches nothing
                // shared.
                using (Pen aPen = Pen)
                {
                    aPen.Width = 5;
                    
                    // Widening by 5 pixels turns the square into a band around its outline, which
                    // makes a larger mouse target. If Widen throws, the unwidened path becomes the
                    // region. Region then limits where the control paints and receives mouse
                    // input.
                    try { gp.Widen(aPen); }
                    catch { }
                    this.Region = new Region(gp);
                }   
            }
            // Lets the parent Drawing2D chain rebuild its regions and refresh the container after
            // this point's region changes.
            base.UpdateRegion();
        }

     
        public int CompareTo(object obj)
        {
            //if X is lesser than the X of argument
            DragablePoint pt = (DragablePoint)obj;
            // Points are ordered by X only; Y plays no part.
            if (this.X < pt.X)
                return -1;
            if (this.X > pt.X)
                return 1;
            return -1;
        }

        #region IDispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code generated by the Windows Form Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DragablePoint
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "DragablePoint";
            this.Size = new System.Drawing.Size(5, 5);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        #endregion
    }
}
