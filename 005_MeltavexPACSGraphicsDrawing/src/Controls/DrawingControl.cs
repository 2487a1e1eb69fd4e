/*
 * Hosts GPU rendering inside a WinForms control. Each paint is throttled to the refresh rate of
 * the display the control sits on. It asks the graphics provider for a renderer bound to the
 * window handle, raises BeginScene, RenderScene and EndScene around the drawing, lets visible
 * IDrawable child controls draw on top, and presents the frame. With DoSurfaceCaching on, the
 * RenderScene output is kept in an off-screen texture that is redrawn only when SurfaceChanged is
 * set, after a resize or after a device loss; otherwise the texture is copied to the window.
 * RenderToBitmap and CaptureSingleImage replay the same scene sequence into a temporary texture
 * sized to the control and read its pixels back, while the designer or a missing provider falls
 * back to OnPaintGDI.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class DrawingControl : BaseControl
    {
        private IGraphicsProvider _graphicsProvider;
        private ITexture2D _surface;
        /// <summary>
        /// Set to force the cached surface to be re-rendered on the next paint; Render clears it
        /// before re-rendering.
        /// </summary>
        private bool _surfaceChanged;
        private bool _hiQualitySurface;
        /// <summary>
        /// Pixel format the current cached surface was created with, compared against the
        /// HiQualitySurface choice to decide whether the surface must be recreated.
        /// </summary>
        private PixelType _surfaceType = PixelType.ARGB;
        /// <summary>
        /// _renderTimer spans each paint from start to end, while _freqTimer measures the time
        /// since the last accepted paint and drives the throttle in OnPaint.
        /// </summary>
        private AveragingTimer _renderTimer = new AveragingTimer(.9f);
        protected AveragingTimer _freqTimer = new AveragingTimer(.9f);
        public System.Drawing.Size _lastsize;

        public event EventHandler BeginScene;
        public event EventHandler<RenderSceneArgs> RenderScene;
        public event EventHandler EndScene;
        public event EventHandler<PixelSourceArgs> DrawingCaptured;
        public event EventHandler<AuditArgs> AuditCreated;
        public event EventHandler GraphicsProviderChanged;

        public DrawingControl()
        {
            BackColor = System.Drawing.Color.Black;

            // Built-in double buffering is off and all painting goes through OnPaint, because the
            // frame is presented by the graphics provider straight to the window handle;
            // ResizeRedraw repaints on every size change.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, false);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unhooks LostDevice from the provider and releases the cached GPU surface.
            if (_graphicsProvider != null) _graphicsProvider.LostDevice -= _graphicsProvider_LostDevice;
            if (_surface != null) _surface.Dispose();
        }

        public AveragingTimer RenderTimer
        {
            get
            {
                return _renderTimer;
            }
        }

        public AveragingTimer FrequencyTimer
        {
            get
            {
                return _freqTimer;
            }
        }

        public IGraphicsProvider GraphicsProvider
        {
            get { return _graphicsProvider; }
            // Only the first non-null provider is accepted and later assignments, including null,
            // are ignored. The LostDevice subscription is therefore made once and
            // GraphicsProviderChanged fires at most once per control.
            set
            {
                if (_graphicsProvider == null && value != null)
                {
                    _graphicsProvider = value;
                    _graphicsProvider.LostDevice += _graphicsProvider_LostDevice;
                    OnGraphicsProviderChanged();
                }
            }
        }

        /// <summary>
        /// After a device loss the cached texture is disposed and cleared. The next Render with
        /// DoSurfaceCaching then sees a null surface and rebuilds it through RenderToCachedSurface.
        /// </summary>
        private void _graphicsProvider_LostDevice(object sender, EventArgs e)
        {
            //Destroy surface that is on GPU
            if (_surface != null)
            {
                _surface.Dispose();
                _surface = null;
            }
        }

        public virtual bool DoSurfaceCaching
        {
            get;
            set;
        }

        public virtual bool SurfaceChanged
        {
            get
            {
                return _surfaceChanged;
            }
            set
            {
                _surfaceChanged = value;
            }
        }

        public virtual bool HiQualitySurface
        {
            get
            {
                return _hiQualitySurface;
            }
            set
            {
                _hiQualitySurface = value;
            }
        }

        private static PeriodicComputation<Hardware.Computer> _computer = new PeriodicComputation<Hardware.Computer>();
        public static Meltavex.PACS.Graphics.Hardware.Computer Computer
        {
            get
            {
                // Static, so every DrawingControl shares one cache; the Computer description comes
                // from FromRuntime(false, false), requested through _computer.Cache with a
                // ten-second span.
                return _computer.Cache(TimeSpan.FromSeconds(10),
                    () => Graphics.Hardware.Computer.FromRuntime(false, false));
            }
        }

        public Hardware.Display Display
        {
            get
            {
                var screen = Screen.FromControl(this);
                // Matches the WinForms screen holding the control against the hardware display
                // list; returns null when no entry matches.
                return Computer.Displays.FirstOrDefault(d => d.IsScreen(screen));
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // GDI erases the background only when no GPU rendering happens; otherwise
            // OnRenderScene clears to BackColor itself, so the area is not painted twice.
            if (this.DesignMode || GraphicsProvider == null)
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints arriving sooner than one refresh period after the last accepted paint are
            // dropped. Example: a 60 Hz display gives minTime of about 0.0167 s, so a paint 10 ms
            // after the previous one returns without drawing, without base.OnPaint and without
            // touching _renderTimer.
            double minTime = (1.0 / Display.RefreshRate);
            if (_freqTimer.IsRunning)
            {
                if (_freqTimer.Elapsed.TotalSeconds < minTime)
                    return;
            }
            // Restarting the frequency timer makes this paint the new reference point for the
            // throttle.
            _freqTimer.Stop();
            _freqTimer.Start();

            _renderTimer.Start();

            if (this.DesignMode || GraphicsProvider == null)
            {
                OnPaintGDI(e);
            }
            else if (Visible)
            {
                // A rendering failure is logged and replaced by a centered yellow message drawn
                // through GDI, so the exception does not leave OnPaint.
                try
                {
                    Render();
                }
                catch (Exception ex)
                {
                    GraphicsLogging.LogError(ex);

                    e.Graphics.Clear(BackColor);

                    string msgToShow = GenerateErrorMessage(ex);
                    SizeF strSize = e.Graphics.MeasureString(msgToShow, Font);
                    PointF pnt = new PointF((Width - strSize.Width) / 2, (Height - strSize.Height) / 2);
                    e.Graphics.DrawString(msgToShow, Font, Brushes.Yellow, pnt);
                }
            }
            base.OnPaint(e);
            _renderTimer.Stop();
        }

        /// <summary>
        /// Returns the generic error text; when Licensing.IsBeta is set, the exception message is
        /// appended on extra lines.
        /// </summary>
        protected string GenerateErrorMessage(Exception ex)
        {
            string msg = Strings.ErrorMsgGeneric;
            if (Licensing.IsBeta)
            {
                msg += Environment.NewLine +
                    string.Format("Drawing Error:{0}{1}", Environment.NewLine, ex.Message);
            }
            return msg;
        }

        /// <summary>
        /// Override point for GDI drawing in the designer or before a graphics provider is set; the
        /// base draws nothing.
        /// </summary>
        protected virtual void OnPaintGDI(PaintEventArgs e)
        {
        }

        protected virtual void Render()
        {
            if (GraphicsProvider == null)
                return;

            //Get renderer and check for null
            IRenderer renderer = GraphicsProvider.GetRenderer(this.Handle);
            if (renderer == null)
                return;
            // With caching, RenderScene handlers run only when the surface is missing or flagged
            // changed, so repaints that do not change the scene reuse the last cached image.
            if (DoSurfaceCaching)
            {
                if (_surface == null || _surfaceChanged)
                {
                    // The flag is cleared before rendering, so a SurfaceChanged set by a handler
                    // during this pass causes another re-render on the next paint.
                    _surfaceChanged = false;
                    RenderToCachedSurface(renderer);

                    //Resume rendering to screen
                    renderer.RestoreRenderTarget();
                }
                // RenderToCachedSurface leaves the renderer aimed at the texture, which is why the
                // target is restored above before the cached image is drawn to the window.
                DrawFromCachedSurface(renderer);
            }
            else
            {
                // Uncached path: the finally block keeps renderer.EndScene and the EndScene event
                // paired with their begin calls even if a handler throws. Present is then skipped
                // and the exception reaches OnPaint's catch.
                OnBeginScene();
                renderer.BeginScene();
                try
                {
                    OnRenderScene(renderer);
                    OnRenderEnd(renderer);
                }
                finally
                {
                    renderer.EndScene();
                    OnEndScene();
                }
                GraphicsProvider.Present(this.Handle);
            }
        }

        /// <summary>
        /// Renders the whole scene, child IDrawables included, into a temporary ARGB texture the
        /// size of the control and copies it into a Bitmap.
        /// </summary>
        public virtual Bitmap RenderToBitmap(DrawType drawTypes)
        {
            var pi = new PixelInfo(PixelType.ARGB);
            var pr = new PixelRegion(this.Width, this.Height, pi);
            using (ITexture2D surface = GraphicsProvider.CreateSingleTexture2D(pr, 1))
            {
                IRenderer renderer = GraphicsProvider.GetRenderer(surface);

                OnBeginScene();
                renderer.BeginScene();
                OnRenderScene(renderer);
                OnRenderEnd(renderer);

                renderer.EndScene();
                // The flush comes before LockForReading so pending drawing is submitted before
                // pixels are read back.
                renderer.Flush(true);

                // The Bitmap is built while the texture is locked; the texture itself is disposed
                // by the using block when the method returns.
                PixelStream outstream = surface.LockForReading(0) as PixelStream;
                Bitmap bitmap = outstream.ToBitmap(this.Width, this.Height);

                surface.UnlockAll();

                //Resume rendering to screen
                renderer.RestoreRenderTarget();
                return bitmap;
            }
        }

        /// <summary>
        /// Re-renders the RenderScene output into the cached texture. Only OnRenderScene runs here,
        /// not OnBeginScene or OnRenderEnd, so child IDrawable overlays are never baked into the
        /// cache and are drawn fresh in DrawFromCachedSurface.
        /// </summary>
        protected virtual void RenderToCachedSurface(IRenderer renderer)
        {
            // HiQualitySurface selects a 16-bit float format instead of 8-bit ARGB.
            PixelType newSurfaceType = HiQualitySurface ? PixelType.ABGR16F : PixelType.ARGB;
            if (_surface != null)
            {
                // A surface whose size or pixel type no longer matches is discarded. Example:
                // after a resize from 800x600 to 1024x600, the old texture is disposed and a
                // 1024x600 one is created below.
                if (_surface.PixelRegion.Width != Width ||
                    _surface.PixelRegion.Height != Height ||
                    _surfaceType != newSurfaceType)
                {
                    _surface.Dispose();
                    _surface = null;
                }
            }
            if (_surface == null)
            {
                _surface = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Width, Height, newSurfaceType), 1);
                _surfaceType = newSurfaceType;
            }
            //Set renderer up to draw to surface
            renderer.SetRenderTarget(_surface);
            // The renderer stays aimed at the cached surface after this method; callers must call
            // RestoreRenderTarget before drawing to the window, as Render does.
            renderer.BeginScene();
            try
            {
                OnRenderScene(renderer);
            }
            finally
            {
                renderer.EndScene();
            }
        }

        protected virtual void DrawFromCachedSurface(IRenderer renderer)
        {
            OnBeginScene();
            renderer.BeginScene();
            try
            {
                // The window is cleared only when the cached image cannot cover the viewport. This
                // happens right after a resize, before the idle handler marks the surface changed
                // and it is re-rendered at the new size.
                if (_surface.PixelRegion.Width != renderer.Viewport.Width || 
                    _surface.PixelRegion.Height != renderer.Viewport.Height)
                {
                    renderer.Clear(PixelValue.FromByte(BackColor.R, BackColor.G, BackColor.B, BackColor.A));
                }

                Texture2DParams p = new Texture2DParams();
                // Scaling by two then shifting by minus one maps 0 to -1 and 1 to 1. With identity
                // view and projection, a rectangle from 0 to 1 therefore spans the whole viewport.
                p.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                p.Renderer.ViewTransform = Matrix.Identity;
                p.Renderer.ProjectionTransform = Matrix.Identity;
                p.Image.Texture = _surface;
                p.Image.Intercept = 0f;
                p.Image.Slope = 1f;
                p.Blending.BlendingTechnique = BlendingTechnique.Average;
                p.Vertices3D = GraphicsProvider.UnitRectangle;
                renderer.Draw(p);
                // Child IDrawable overlays are drawn after the cached image, on top of it, within
                // the same scene.
                OnRenderEnd(renderer);
            }
            finally
            {
                renderer.EndScene();
                OnEndScene();
            }
            GraphicsProvider.Present(this.Handle);
        }

        protected virtual void OnGraphicsProviderChanged()
        {
            if (GraphicsProviderChanged != null)
            {
                GraphicsProviderChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnBeginScene()
        {
            if (BeginScene != null)
            {
                BeginScene(this, EventArgs.Empty);
            }
        }

        protected virtual void OnRenderScene(IRenderer renderer)
        {
            // Every scene starts cleared to BackColor before RenderScene handlers draw.
            renderer.Clear(PixelValue.FromByte(this.BackColor.R, this.BackColor.G, this.BackColor.B, this.BackColor.A));
            if (RenderScene != null)
            {
                RenderScene(this, new RenderSceneArgs(renderer));
            }
        }

        protected virtual void OnRenderEnd(IRenderer renderer)
        {
            // Drop-shadow defaults come from the scene's annotation settings when this control is
            // a DrawingContainerBase, and from plain RendererDefaults otherwise; they are set on
            // the renderer before children draw.
            var drawingControl = this as DrawingContainerBase;
            var dropShadowSettings = drawingControl != null ? drawingControl.Scene.AnnotationSettings.GetDropShadowSettings() : new RendererDefaults();

            renderer.Defaults = dropShadowSettings;
            ImageDrawingArgs arg = new ImageDrawingArgs(renderer, null);
            // Controls[0] is the top of the WinForms z-order, so walking backwards draws the
            // bottom-most child first and the top-most last.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control obj = Controls[i];
                if ((obj is IDrawable) && obj.Visible)
                {
                    (obj as IDrawable).OnDraw(arg);
                }
            }
        }

        protected virtual void OnEndScene()
        {
            if (EndScene != null)
            {
                EndScene(this, EventArgs.Empty);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Removing before adding keeps at most one Idle handler pending, however many resize
            // events arrive in a burst.
            Application.Idle -= Invalidate_When_Idle;
            Application.Idle += Invalidate_When_Idle;
        }

        private void Invalidate_When_Idle(Object sender, EventArgs e)
        {
            // Runs once after resizing settles: it unhooks itself, marks the cached surface dirty
            // so it is re-rendered at the new size, and requests a repaint.
            Application.Idle -= Invalidate_When_Idle;
            _surfaceChanged = true;
            Invalidate();
        }

        public virtual void OnDrawingCaptured(PixelSourceArgs e)
        {
            if (DrawingCaptured != null)
            {
                DrawingCaptured(this, e);
            }
        }

        protected virtual void OnAuditCreated(string operation, string details)
        {
            if (AuditCreated != null)
            {
                AuditCreated(this, new AuditArgs(operation, details));
            }
        }

        public void CreateAudit(string operation, string details)
        {
            OnAuditCreated(operation, details);
        }

        /// <summary>
        /// Same offscreen render as RenderToBitmap, but the locked pixel source is handed to
        /// DrawingCaptured handlers. Handlers must copy what they need before returning, because
        /// the texture is unlocked right after the event and disposed when the using block ends.
        /// </summary>
        public virtual void CaptureSingleImage(bool isSeriesCapture, bool shouldAddNewSeries, string captureDescription = "")
        {
            var pi = new PixelInfo(PixelType.ARGB);
            var pr = new PixelRegion(this.Width, this.Height, pi);
            using (ITexture2D surface = GraphicsProvider.CreateSingleTexture2D(pr, 1))
            {
                IRenderer renderer = GraphicsProvider.GetRenderer(surface);

                OnBeginScene();
                renderer.BeginScene();
                OnRenderScene(renderer);
                OnRenderEnd(renderer);

                renderer.EndScene();
                renderer.Flush(true);

                var rdabstraction = surface.LockForReading(0);
                OnDrawingCaptured(new PixelSourceArgs()
                {
                    PixelSource = rdabstraction,
                    IsSeriesCapture = isSeriesCapture,
                    ShouldAddNewSeries = shouldAddNewSeries,
                    CaptureDescription = captureDescription
                });

                surface.UnlockAll();

                //Resume rendering to screen
                renderer.RestoreRenderTarget();
            }
        }

    }

    /// <summary>
    /// Carries the renderer RenderScene handlers must draw with; it may target the window or an
    /// offscreen texture.
    /// </summary>
    public class RenderSceneArgs : EventArgs
    {
        private IRenderer _renderer;
        public RenderSceneArgs(IRenderer renderer)
        {
            _renderer = renderer;
        }

        public IRenderer Renderer
        {
            get
            {
                return _renderer;
            }
        }
    }

    /// <summary>
    /// Payload of DrawingCaptured. PixelSource is usable only while the event runs; the flags and
    /// description pass through unchanged from CaptureSingleImage.
    /// </summary>
    public class PixelSourceArgs : EventArgs
    {
        public PixelSourceArgs()
        {
        }
        public IPixelSource PixelSource { get; set; }
        public bool IsSeriesCapture { get; set; }
        public bool ShouldAddNewSeries { get; set; }
        public string CaptureDescription { get; set; }
    }
}
