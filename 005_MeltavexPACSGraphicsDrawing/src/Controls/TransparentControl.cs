using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Overlay control that sits on a DrawingControl: it has no background of its own and is drawn
    /// by the hosting DrawingControl's renderer (OnDrawSelf), or with GDI when there is no
    /// graphics provider (OnPaintGDI).
    /// </summary>
    public class TransparentControl : BaseControl, IDrawable
    {
        public TransparentControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
        }

        /// <summary>
        /// The graphics provider of the nearest DrawingControl this control sits on.
        /// </summary>
        public IGraphicsProvider GraphicsProvider
        {
            get
            {
                Control c = Parent;
                while (c != null && !(c is DrawingControl))
                    c = c.Parent;
                return c == null ? null : (c as DrawingControl).GraphicsProvider;
            }
        }

        public virtual DrawType DrawType
        {
            get { return DrawType.Tool; }
        }

        public void OnDraw(ImageDrawingArgs e)
        {
            OnDrawSelf(e.Renderer, e.Container);
        }

        protected virtual void OnDrawSelf(IRenderer renderer, IDrawingContainer container)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (GraphicsProvider == null)
                OnPaintGDI(e);
            base.OnPaint(e);
        }

        protected virtual void OnPaintGDI(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Redraws the area of the parent under this control, which repaints the control with it
        /// (it has no background of its own).
        /// </summary>
        public void RefreshParent()
        {
            if (Parent == null)
            {
                Refresh();
                return;
            }
            Parent.Invalidate(Bounds, true);
            Parent.Update();
        }
    }
}
