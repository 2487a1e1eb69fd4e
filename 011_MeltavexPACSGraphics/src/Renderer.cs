/*
 * Turns high-level draw requests into calls on an IDriverRenderer. Each NewXxxParams factory
 * builds a parameter object seeded from the current RendererDefaults. The simple, dot and text
 * factories also add a drop shadow when their default flag is on. Every Draw overload asks the
 * driver for a matching effect, draws with the params, then disposes them, so a params object
 * serves one draw only. Helpers such as DrawSimple, DrawDots and DrawText build, fill and hand a
 * params object to Draw, while scene and render-target calls go straight to the driver.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The base renderer handles the high level tasks required to render things, delegating actually implementation tasks to an IDriverRenderer instance provided.
    /// </summary>
    public class Renderer : IRenderer
    {
        /// <summary>
        /// Read each time a params object is created, so changes to these defaults affect only
        /// params made afterwards.
        /// </summary>
        protected RendererDefaults _defaults;
        protected IDriverRenderer _driverRenderer;
        
        public Renderer(IDriverRenderer driverRenderer) {
            _driverRenderer = driverRenderer;
            _defaults = new RendererDefaults();
        }

        #region IRenderer Members
        public IGraphicsProvider GraphicsProvider { get { return _driverRenderer.GraphicsProvider; } }
        public Viewport Viewport { get { return _driverRenderer.Viewport; } }

        /// <summary>
        /// Replaces the whole defaults object; a null value would make every NewXxxParams call
        /// throw a NullReferenceException in InitializeRenderParams.
        /// </summary>
        public RendererDefaults Defaults { get { return _defaults; } set { this._defaults = value; } }
        /// <summary>
        /// Seeds only the projection and view transforms; callers such as DrawSimple set the world
        /// transform themselves when one is given.
        /// </summary>
        protected void InitializeRenderParams(IRendererParams renderer) {
            renderer.ProjectionTransform = _defaults.ProjectionTx;
            renderer.ViewTransform = _defaults.ViewTx;
        }
        /// <summary>
        /// Initializes drop shadow settings to defaults
        /// </summary>
        protected void SetupDropShadow(IShadowParams p) {
            p.DropShadow = true;
            // The shadow is black with the default alpha. With the defaults it is 70% opaque and
            // offset by (1, -1), which is one unit right and one down per the sign notes in
            // RendererDefaults.
            p.ShadowColor = PixelValue.FromFloat(0, 0, 0, _defaults.DropShadowAlpha);
            p.ShadowOffset = new Vector2(_defaults.DropShadowX, _defaults.DropShadowY);
        }

        public ISimpleParams NewSimpleParams() {
            var p = new SimpleParams();
            InitializeRenderParams(p.Renderer);
            if (_defaults.DropShadowWithSimple)
                SetupDropShadow(p.DropShadow);
            return p;
        }

        public IDotParams NewDotParams() {
            var p = new DotParams();
            InitializeRenderParams(p.Renderer);
            if (_defaults.DropshadowWithDots)
                SetupDropShadow(p.DropShadow);
            return p;
        }

        public ITextParams NewTextParams() {
            var p = new TextParams();
            InitializeRenderParams(p.Renderer);
            if (_defaults.DropShadowWithText)
                SetupDropShadow(p.DropShadow);
            return p;
        }

        /// <summary>
        /// Texture and math params never get a drop shadow, only the default transforms.
        /// </summary>
        public ITexture2DParams NewTexture2DParams() {
            var p = new Texture2DParams();            
            InitializeRenderParams(p.Renderer);
            return p;
        }

        public ITexture3DParams NewTexture3DParams() {
            var p = new Texture3DParams();
            InitializeRenderParams(p.Renderer);
            return p;
        }

        public IMath2DParams NewMath2DParams() {
            var p = new Math2DParams();
            InitializeRenderParams(p.Renderer);
            return p;
        }

        public IMath3DParams NewMath3DParams() {
            var p = new Math3DParams();
            InitializeRenderParams(p.Renderer);
            return p;
        }

        public void BeginScene() { _driverRenderer.BeginScene(); }
        public void Clear(PixelValue color) { Color.FromArgb(color.ToArgb()); _driverRenderer.Clear(color); }
        public void EndScene() { _driverRenderer.EndScene(); }
        public void Flush(bool isBlocking) { _driverRenderer.Flush(isBlocking); }
        public void SetRenderTarget(ITexture2D texture) { _driverRenderer.SetRenderTarget(texture); }
        public void RestoreRenderTarget() { _driverRenderer.RestoreRenderTarget(); }

        /// <summary>
        /// Draw disposes settings right after drawing, so the caller must not reuse them after this
        /// call.
        /// </summary>
        public void Draw(ISimpleParams settings) {
            _driverRenderer.GetEffectSimple().Draw(settings);
            settings.Dispose();
        }

        public void DrawSimple(DrawingType drawingType, IEnumerable<Vector3> vertices, PixelValue color, Matrix? worldTx = null) { 
            ISimpleParams p = NewSimpleParams();
            p.Color = color;
            // A null worldTx leaves the world transform the params started with.
            if(worldTx != null)
                p.Renderer.WorldTransform = (Matrix)worldTx;
            p.SetVertices3D(vertices, drawingType);
            Draw(p);
        }

        public void Draw(IDotParams settings) {
            _driverRenderer.GetEffectDots().Draw(settings);
            settings.Dispose();
        }

        public void DrawDots(IEnumerable<Vector4> vertices, PixelValue color, ITexture2D image = null, Matrix? worldTx = null) {
            IDotParams p = NewDotParams();
            if (worldTx != null)
                p.Renderer.WorldTransform = (Matrix)worldTx;
            if (image != null)
                p.Image = image;
            p.Color = color;
            p.SetVertices4D(vertices);
            Draw(p);
        }

        public void DrawDot(Vector3 vertex, float size, PixelValue color, ITexture2D image = null, Matrix? worldTx = null) {
            // The dot size travels as the fourth vertex component, so one dot becomes a
            // single-element DrawDots call.
            DrawDots(new Vector4[] { new Vector4(vertex, size) }, color, image, worldTx);
        }

        public void Draw(ITextParams settings) {
            _driverRenderer.GetEffectText(EffectTechniqueText.None).Draw(settings);
            settings.Dispose();
        }

        public void DrawText(string text, System.Drawing.Font font, int x, int y, PixelValue color) {
            ITextParams p = NewTextParams();
            p.Color = color;
            p.Image = GraphicsProvider.CreateTextureWithText(text, font);
            // Registering the generated texture with the params lets it be released when Draw
            // disposes them, since this method keeps no other reference to it.
            p.TrackDisposable(p.Image);
            // Stretches the unit rectangle to the texture's pixel size and moves it to (x, y), so
            // the text is drawn at its native pixel size.
            p.Renderer.WorldTransform = Matrix.Scaling(p.Image.PixelRegion.Width, p.Image.PixelRegion.Height, 1) * Matrix.Translation(x, y, 0);
            p.Renderer.ViewTransform = Matrix.Identity;
            // A pixel-space orthographic projection with top at 0 and bottom at Viewport.Height,
            // so y grows downward as in window coordinates. The view is reset to identity so the
            // defaults do not shift the text.
            p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0, Viewport.Width, Viewport.Height, 0, 0, 1);
            p.Vertices3D = GraphicsProvider.UnitRectangle;
            Draw(p);
        }

        public void Draw(ITexture2DParams settings) {
            // ComputeFlags lets the driver pick an effect variant that matches the features set on
            // these params.
            _driverRenderer.GetEffect2D(settings.ComputeFlags()).Draw(settings);
            settings.Dispose();
        }

        public void Draw(ITexture3DParams settings) {
            _driverRenderer.GetEffect3D(settings.ComputeFlags()).Draw(settings);
            settings.Dispose();
        }

        public void Draw(IMath2DParams settings) {
            _driverRenderer.GetEffectMath2D(settings.ComputeFlags()).Draw(settings);
            settings.Dispose();
        }

        public void Draw(IMath3DParams settings) {
            _driverRenderer.GetEffectMath3D(settings.ComputeFlags()).Draw(settings);
            settings.Dispose();
        }
        #endregion

        /// <summary>
        /// Conditionally (for example, on debug builds) log/trace/write to console line. For hooking custom logging into specific output.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        protected void Trace(string format = null, params object[] args)
        {
        }
    }
    
    /// <summary>
    /// Allows the opportunity to modify things like global projection tx (user specified resolution for offscreen render, etc.)
    /// </summary>
    public class RendererDefaults
    {
        /// <summary>
        /// Identity matrices leave coordinates unchanged until a caller supplies a real projection
        /// or view.
        /// </summary>
        public Matrix ProjectionTx = Matrix.Identity;
        public Matrix ViewTx = Matrix.Identity;

        public float DropShadowAlpha = 0.7f;
        public float DropShadowX = 1; // positive is right
        public float DropShadowY = -1; // positive is up

        public bool DropShadowWithSimple = true;
        public bool DropshadowWithDots = true;
        public bool DropShadowWithText = true;
    }
}
