/*
 * Provides rendering scaffolding for image registration: a float texture of the given width and
 * height, one textured quad per depth slice, and an optional on-screen preview window. Initialize
 * must be called first, since it stores the control, graphics provider and sizes and creates the
 * resources. RenderToSurface then draws caller-supplied 3D parameters over the slices into the
 * texture and copies the result into a pixel destination. All graphics work, including disposal,
 * is marshalled onto the UI control's thread.
 */
using System;
using System.Windows.Forms;
using System.Configuration;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ImageRegistrationBase : DisposableBase
    {
        /// <summary>
        /// delaySec pauses after each preview frame, and ignoreEdge is the fraction trimmed from
        /// each side of the texture coordinates and from each end of the slice stack. drawOnScreen
        /// turns the preview window on.
        /// </summary>
        public class BaseSettings : SettingsBase
        {
            public float delaySec;
            public float endDelaySec = 2;

            public float ignoreEdge;
            public bool drawOnScreen = true;
        }

        private BaseSettings _settings = new BaseSettings();
        public BaseSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                // A null assignment is ignored, so _settings is never null.
                if (value != null)
                {
                    _settings = value;
                }
            }
        }

        protected Control _uiControl;
        protected IGraphicsProvider _gfx;
        protected ITexture2D _surface;
        protected IVertexList6D _vertices;
        protected int _verticesLevel;
        protected int _planeCount;

        protected int _width;
        protected int _height;
        protected int _depth;
        private SplashControl _splash;
        private Histogram _histogram;

        public void Initialize(Control uiControl, IGraphicsProvider gfx, int width, int height, int depth)
        {
            _uiControl = uiControl;
            _gfx = gfx;
            _width = width;
            _height = height;
            _depth = depth;
            CreateGraphicsResources();
        }

        protected void CreateGraphicsResources()
        {
            if (_uiControl.InvokeRequired)
            {
                _uiControl.Invoke(new MethodInvoker(CreateGraphicsResources));
            }
            else
            {
                // The preview keeps the image aspect and doubles while twice the size still fits
                // the primary screen's working area, then is centred. A 256x256 image on a
                // 1920x1040 area grows to 512, then 1024, and stops there, since 2048 is not below
                // 1920.
                if (_settings.drawOnScreen)
                {
                    var workingArea = Screen.PrimaryScreen.WorkingArea;
                    int width = _width;
                    int height = _height;
                    while (width * 2 < workingArea.Width && height * 2 < workingArea.Height)
                    {
                        width *= 2;
                        height *= 2;
                    }
                    int xx = workingArea.Location.X + workingArea.Width / 2 - (width) / 2;
                    int yy = workingArea.Location.Y + workingArea.Height / 2 - (height) / 2;
                    _splash = new SplashControl();
                    _splash.StartPosition = FormStartPosition.Manual;
                    _splash.SetBounds(
                        xx,
                        yy,
                        width,
                        height);
                    _splash.Show();
                    // Waits for the window handle, because RenderToSurface later gets a renderer
                    // for that handle.
                    while (!_splash.IsHandleCreated)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                _surface = _gfx.CreateSingleTexture2D(new PixelRegion(_width, _height, PixelType.Float), 1);
                SetupVertices(0);
            }
        }

        protected override void DisposeManaged()
        {
            base.DisposeManaged();

            if (_uiControl.InvokeRequired)
            {
                _uiControl.Invoke(new MethodInvoker(CleanupGraphicsStuff));
            }
            else
            {
                CleanupGraphicsStuff();
            }
        }

        /// <summary>
        /// Each resource is disposed and set to null, so a second call finds nothing left to
        /// release.
        /// </summary>
        protected virtual void CleanupGraphicsStuff()
        {
            if (_splash != null)
            {
                _splash.Close();
                _splash.Dispose();
                _splash = null;
            }

            if (_surface != null)
            {
                _surface.Dispose();
                _surface = null;
            }
            if (_vertices != null)
            {
                _vertices.Dispose();
                _vertices = null;
            }
        }

        /// <summary>
        /// Rebuilds the slice geometry only when the level differs from the one already built. Each
        /// slice is a full clip-space quad of two triangles whose third texture coordinate is the
        /// slice depth. Level n uses _depth &gt;&gt; n slices, minus round(slices * ignoreEdge) at
        /// each end. With depth 128, level 1 and ignoreEdge 0.1, that gives 64 slices with 6
        /// skipped at each end: 52 planes, z from 6/64 to 57/64.
        /// </summary>
        protected void SetupVertices(int level = 0)
        {
            if (_vertices != null && _verticesLevel == level)
            {
                return;
            }

            if (_vertices != null)
            {
                _vertices.Dispose();
            }

            _verticesLevel = level;
            _vertices = _gfx.CreateVertexList6D(DrawingType.TriangleStrip);
            var e = _settings.ignoreEdge;
            var ll = e;
            var ur = 1 - e;
            var realDepth = _depth >> level;
            var skipEdge = (int)Math.Round((float)realDepth * e);
            _planeCount = (realDepth - (2 * skipEdge));
            for (int i = skipEdge; i < realDepth - skipEdge; i++)
            {
                var z = (float)i / (float)realDepth;

                // Screen top (y = 1) takes texture v = ll and screen bottom takes ur, so texture v
                // increases downwards on screen.
                _vertices.AddVertex(new Vertex6(-1, 1, 0, ll, ll, z));
                _vertices.AddVertex(new Vertex6(1, 1, 0, ur, ll, z));
                _vertices.AddVertex(new Vertex6(-1, -1, 0, ll, ur, z));

                _vertices.AddVertex(new Vertex6(-1, -1, 0, ll, ur, z));
                _vertices.AddVertex(new Vertex6(1, 1, 0, ur, ll, z));
                _vertices.AddVertex(new Vertex6(1, -1, 0, ur, ur, z));
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread via Invoke. Scales the projection by 1/2^level to
        /// match the coarser slice set, for example 0.5 at level 1. Renders the supplied parameters
        /// over the slices into the cleared surface, then fills sum from it.
        /// </summary>
        protected void RenderToSurface(Math3DParams math, IPixelDestination sum, int level = 0)
        {
            if (_uiControl.InvokeRequired)
            {
                _uiControl.Invoke(new MethodInvoker(() => RenderToSurface(math, sum, level)));
                return;
            }

            var s = 1.0f / (1 << level);
            math.Renderer.ProjectionTransform = Matrix.Scaling(s, s, s);
            var renderer = _gfx.GetRenderer(_surface);
            SetupVertices(level);

            renderer.BeginScene();
            renderer.Clear(PixelValue.Transparent);
            math.Vertices6D = _vertices;
            renderer.Draw(math);
            renderer.RestoreRenderTarget();
            renderer.EndScene();
            var src = _surface.LockForReading();
            src.Fill(sum);

            // With a preview window, the histogram (created once, then cleared for reuse) supplies
            // min and max. The slope and intercept map that range to 0..1 for display, and each
            // frame is then held for delaySec seconds.
            if (_splash != null)
            {
                if (_histogram == null)
                {
                    _histogram = new Histogram(PixelType.Float, String.Empty);
                }
                else
                {
                    _histogram.Clear();
                }
                src.Fill(_histogram);

                var r = _gfx.GetRenderer(_splash.Handle);
                r.BeginScene();
                var t2 = new Texture2DParams();
                t2.Blending.BlendingTechnique = BlendingTechnique.None;
                t2.Renderer.WorldTransform = Matrix.Identity;
                t2.Renderer.ViewTransform = Matrix.Identity;
                t2.Renderer.ProjectionTransform = Matrix.OrthoOffCenterLH(0, 1, 1, 0, 0, 1);
                var sim = Util.ComputeSlopeIntercept(_histogram.Stats.Min, _histogram.Stats.Max, 0, 1);
                t2.Image.Slope = sim.Item1;
                t2.Image.Intercept = sim.Item2;
                t2.Image.Texture = _surface;
                t2.Image.TextureTransform = Matrix.Identity;
                t2.Vertices3D = _gfx.UnitRectangle;
                t2.Image.MagFilter = FilteringTechnique.Linear;
                r.Draw(t2);
                r.EndScene();
                _gfx.Present(_splash.Handle);
                System.Threading.Thread.Sleep((int)(1000.0f * _settings.delaySec));
            }
            // The surface stays locked from LockForReading until here, which covers the preview
            // draw as well.
            _surface.UnlockAll();
        }
    }
}
