/*
 * A base WinForms control for graphics tests. It draws with a renderer from an IGraphicsProvider
 * instead of GDI, and subclasses supply LoadResources and OnRender. Painting loads resources once,
 * then clears the control to BackColor, calls OnRender and presents the result. Subclasses can lay
 * out test widgets on a grid by calling InitWidgets and then GetNextWigetTransform once per
 * widget, and can register objects through TrackDisposable to have them disposed along with the
 * control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics
{
    public abstract class TestControl : UserControl
    {
        #region Test Framework
        IGraphicsProvider provider;
        /// <summary>
        /// Set after the first paint that has a provider, so LoadResources runs only once.
        /// </summary>
        bool loaded;
        /// <summary>
        /// Grid cell size and the next cell's position, shared by InitWidgets and
        /// GetNextWigetTransform.
        /// </summary>
        int widgetWidth;
        int widgetHeight;
        int widgetColumn;
        int widgetRow;
        protected abstract void LoadResources();
        protected abstract void OnRender(IRenderer renderer);
        List<IDisposable> disposeList = new List<IDisposable>();

        public TestControl()
        {
            // Disabling WinForms buffering and drawing everything in WM_PAINT lets the renderer
            // draw straight to the window handle.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, false);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
        }

        public IGraphicsProvider GraphicsProvider
        {
            get { return provider; }
            set { provider = value; }
        }

        /// <summary>
        /// Left empty so WinForms doesn't paint over the window. DoRender's Clear fills the
        /// background instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting is skipped until a provider is assigned, so resources are never loaded
            // without one.
            if (Visible && GraphicsProvider != null)
            {
                if (!loaded)
                {
                    LoadResources();
                    loaded = true;
                }
                DoRender();
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Must be called before the first GetNextWigetTransform, and again to restart layout at
        /// the top-left cell.
        /// </summary>
        protected void InitWidgets(int width, int height)
        {
            widgetWidth = width;
            widgetHeight = height;
            widgetColumn = 0;
            widgetRow = 0;
        }

        protected Matrix GetNextWigetTransform()
        {
            // NOTE: DirectX viewport is from -1 to 1 for screen size so we need to 
            //       translate from local space into that system.
            //       So we need to size to a small area and translate it into the corner
            Matrix localTransform =
                Matrix.Identity *
                Matrix.Translation(widgetColumn, widgetRow, 0) *
                Matrix.Scaling(widgetWidth, widgetHeight, 1) *
                Matrix.Scaling(1f / this.Width, 1f / this.Height, 1) *
                Matrix.Scaling(2, 2, 1) *
                Matrix.Translation(-1, -1, 0) *
                Matrix.Scaling(1, -1, 1);
            // Moves to the next row when the following cell wouldn't fit. Example: an
            // 800-pixel-wide control with 200-pixel widgets places columns 0 to 3, then wraps to
            // row 1.
            widgetColumn++;

            if ((1 + widgetColumn) * widgetWidth > this.Width) // Too much so we need to start a new row
            {
                widgetColumn = 0;
                widgetRow = widgetRow + 1;
            }
            return localTransform;
        }

        void DoRender()
        {
            // BeginScene, Clear, OnRender and EndScene must run in this order before Present shows
            // the frame.
            IRenderer renderer = GraphicsProvider.GetRenderer(Handle);
            renderer.BeginScene();
            renderer.Clear(PixelValue.FromArgb(this.BackColor.ToArgb()));

            OnRender(renderer);

            renderer.EndScene();
            GraphicsProvider.Present(Handle);
        }

        protected void TrackDisposable(IDisposable obj)
        {
            disposeList.Add(obj);
        }

        protected override void Dispose(bool disposing)
        {
            // Tracked objects are disposed only on an explicit dispose, and base.Dispose runs in
            // finally so the control is still released even if one of them throws.
            if (!IsDisposed)
            {
                try
                {
                    if (disposing)
                    {
                        foreach (IDisposable obj in disposeList)
                            obj.Dispose();
                        disposeList.Clear();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion
    }
}
