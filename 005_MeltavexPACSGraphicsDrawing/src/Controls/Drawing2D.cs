/*
 * Abstract base for transparent overlay shapes that fill their parent. A subclass adds its outline
 * in unit space through AddDrawing. GetGraphicsPath maps that outline to client pixels with y
 * flipped, and OnDrawSelf flattens it and sends it to the renderer as a line strip in the pen's
 * color. UpdateRegion walks up through parent Drawing2D controls and then refreshes the nearest
 * ancestor that is not a TransparentControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Matrix = Meltavex.PACS.Graphics.Matrix;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public abstract class Drawing2D : TransparentControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Signature for drag notifications from subclasses: sender, the mouse event and the
        /// shape's current position.
        /// </summary>
        public delegate void updateEvent(object sender, MouseEventArgs e, PointF position);

        #region Properties

        protected virtual Pen Pen
        {
            // Each read returns a new 2-pixel pen in ForeColor, so the caller owns it and must
            // dispose it.
            get { return new Pen(this.ForeColor, 2); }
        }
        #endregion

        public Drawing2D()
        {
            this.Dock = DockStyle.Fill;
        }

        #region Transformation Methods

        protected virtual System.Drawing.Drawing2D.Matrix TransformToClient
        {
            get
            {
                // GDI+ matrix calls prepend, so points get the last step first: y is negated,
                // shifted up by 1, then scaled. Example on a 200×100 control: (0.5, 0.25) becomes
                // (0.5, -0.25), then (0.5, 0.75), then (100, 75). Unit y 0 lands on the bottom
                // edge and y 1 on the top.
                System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
                m.Scale(Width, Height);
                m.Translate(0, 1);
                m.Scale(1, -1);
                return m;
            }
        }
        protected virtual System.Drawing.Drawing2D.Matrix TransformFromClient
        {
            get
            {
                // Inverts the client mapping; a control with zero width or height has no inverse.
                System.Drawing.Drawing2D.Matrix m = TransformToClient;
                m.Invert();
                return m;
            }
        }

        protected PointF DoTransformToClient(PointF pt)
        {
            System.Drawing.Drawing2D.Matrix m = this.TransformToClient;
            PointF[] pts = new PointF[] { pt };
            m.TransformPoints(pts);
            return pts[0];
        }
        protected PointF DoTransformFromClient(PointF pt)
        {
            System.Drawing.Drawing2D.Matrix m = this.TransformFromClient;
            PointF[] pts = new PointF[] { pt };
            m.TransformPoints(pts);
            return pts[0];
        }

        #endregion

        #region Events

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The path is scaled by Width and Height, so the region must be rebuilt whenever the
            // size changes.
            this.UpdateRegion();

        }

        protected virtual void UpdateRegion()
        {
            // Parent shapes rebuild their regions before any repaint is requested, so nested
            // Drawing2D regions stay in step.
            if (this.Parent != null && this.Parent is Drawing2D)
                (this.Parent as Drawing2D).UpdateRegion();
            this.RefreshContainer();
        }
        
        public void RefreshContainer()
        {
            Control c = Parent;
            // Refreshes the first ancestor that is not a TransparentControl. If every ancestor is
            // one, nothing is refreshed.
            while (c != null && c is TransparentControl)
            {
                c = c.Parent;
            }
            if (c != null)
            {
                c.Refresh();
            }
        }

        #endregion

        protected override void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
        {
            using (GraphicsPath gp = GetGraphicsPath())
            {
                using (Pen p = Pen)
                {
                    DrawGraphicsPath(p, gp, new ImageDrawingArgs(renderer, container));
                    return;
                }
            }
        }

        protected virtual GraphicsPath GetGraphicsPath()
        {
            GraphicsPath gp = new GraphicsPath();
            AddDrawing(gp);                        
            gp.Transform(this.TransformToClient);

            
            return gp;
        }

        public virtual void DrawGraphicsPath(Pen pen, GraphicsPath path, ImageDrawingArgs e)
        {
            // Flatten replaces curves with line segments. The points of every figure then go into
            // a single strip, in path order.
            path.Flatten();
            PointF[] pts = new PointF[path.PointCount];

            for (int i = 0; i < path.PointCount; i++)
            {
                pts[i] = path.PathPoints[i];
            }

            var dotsdrawing = e.Renderer.NewSimpleParams();
            // Same pixel-space setup as DragablePoint: identity world and projection, and an ortho
            // view with y pointing down.
            dotsdrawing.Renderer.WorldTransform = Matrix.Identity;
            dotsdrawing.Renderer.ProjectionTransform = Matrix.Identity;
            dotsdrawing.Renderer.ViewTransform = Matrix.OrthoOffCenterLH(0, this.Width, this.Height, 0, 0, 100);

            dotsdrawing.Color = PixelValue.FromArgb(pen.Color.ToArgb());
            dotsdrawing.SetVertices3D(from p in pts select new Vector3(p.X, p.Y, 0f), DrawingType.LineStrip);

            e.Renderer.Draw(dotsdrawing);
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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

        #endregion

        #region abstract method

        /// <summary>
        /// Implementations add geometry in unit space. GetGraphicsPath applies TransformToClient
        /// afterwards, so pixel coordinates added here would be scaled a second time.
        /// </summary>
        protected abstract void AddDrawing(GraphicsPath gp);
        #endregion


    }
}
