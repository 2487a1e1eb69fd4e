using System;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing;
using Math = System.Math;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Owns the GPU textures, surfaces and slice geometry used to score registrations. Initialize
    /// must be called before use and Dispose after.
    /// </summary>
    public class ImageRegistrationBase
    {
        protected Image3DModel _refImageModel;

        // graphics stuffs
        protected IGraphicsProvider _gfx;
        protected IRenderer _renderer;
        protected ITexture3D _refImgTexture;
        protected ITexture3D _movImgTexture;
        protected Control _uiControl;
        protected IRenderSurface2D _surface;
        protected IRenderSurface2D _tempSurface;

        protected VertexList6 _vertices; // Used to draw a coordinate

        // the depth of the image stack
        protected int _planeCount = 0;

        // temporary transform matrices
        protected Matrix _localTxMat = Matrix.Identity;
        protected Matrix _finalTxMat = Matrix.Identity;
        protected Matrix _transformationMatrix = Matrix.Identity;

        // init this to the max value, the registration process will find the difference
        // between the reference image and the moving image that produces
        // the lowest value.
        protected float _targetSum = float.MaxValue;

        /// <summary>
        /// Creates the textures and surfaces, then the orthographic renderer. Vertex setup must
        /// come after the vertex list is created.
        /// </summary>
        public void Initialize(Control cont, IGraphicsProvider gfx, int width, int height, int depth)
        {
            _uiControl = cont;

            _gfx = gfx;

            // Image is to be reference 3D texture
            _refImgTexture = _gfx.CreateSingleSurfaceTexture3D(width, height, depth, 1, PixelType.UnsignedShort, null);

            // Image is to be rendered by its  3D texture
            _movImgTexture = _gfx.CreateSingleSurfaceTexture3D(width, height, depth, 1, PixelType.UnsignedShort, null);

            // Surface for rendering calcs
            _surface = _gfx.CreateRenderSurface2D(width, height, PixelType.Float);

            // Surface for rendering temporary operations
            _tempSurface = _gfx.CreateRenderSurface2D(width, height, PixelType.Float);

            // Setupp the rendering module
            SetupRenderModule(width, height, depth);

            _vertices = new VertexList6();

            // Only x and y set the quad. Depth controls the slice count.
            SetupVertices(new Vector3(), new Vector3(width, height, depth), depth);
        }

        public void Dispose()
        {
            _refImgTexture.Dispose();
            _movImgTexture.Dispose();
            _surface.Dispose();
            _tempSurface.Dispose();
        }

        /// <summary>
        /// Does not clear the existing vertices, so the new slices are appended to the old ones.
        /// </summary>
        public void ReinitializeSurface(int width, int height, int depth)
        {
            //Free up texture memory
            _refImgTexture.Dispose();
            _movImgTexture.Dispose();
            _surface.Dispose();
            _tempSurface.Dispose();

            // Image is to be reference 3D texture
            _refImgTexture = _gfx.CreateSingleSurfaceTexture3D(width, height, depth, 1, PixelType.UnsignedShort, null);

            // Image is to be rendered by its  3D texture
            _movImgTexture = _gfx.CreateSingleSurfaceTexture3D(width, height, depth, 1, PixelType.UnsignedShort, null);

            // Surface for rendering calcs
            _surface = _gfx.CreateRenderSurface2D(width, height, PixelType.Float);

            // Surface for rendering temporary operations
            _tempSurface = _gfx.CreateRenderSurface2D(width, height, PixelType.Float);

            SetupVertices(new Vector3(), new Vector3(width, height, depth), depth);
        }

        private void SetupRenderModule(int w, int h, int d)
        {
            _renderer = _gfx.GetRenderer(_uiControl.Handle);
            _renderer.SetRenderTarget(_surface);
            _renderer.BeginScene();
            _renderer.Clear(PixelValue.Black);
            _renderer.SetViewport(new Region(0, 0, w, h));
            // The projection maps pixel coordinates one to one onto a w by h viewport, with depth
            // running from 0 to d.
            _renderer.UseOrthogonalProjection(0, w, h, 0, 0, d);
            _renderer.RestoreRenderTarget();
            _renderer.EndScene();
        }

        /// <summary>
        /// Every draw clears first, so the destination only receives this pass. The lock is
        /// released before the target is restored.
        /// </summary>
        public void RenderToSurface(Math3DParams param, IPixelDestination pixDestination, int lod)
        {
            _renderer.SetRenderTarget(_surface);
            _renderer.BeginScene();
            _renderer.Clear(PixelValue.Black);

            param.Vertices6D = _vertices;
            _renderer.Draw(param);

            var texLock = _surface.LockForReading(lod);
            texLock.Fill(pixDestination);
            _surface.UnlockAll();

            _renderer.RestoreRenderTarget();
            _renderer.EndScene();
        }

        public void SetupVertices(Vector3 upperleft, Vector3 lowerright, int depth)
        {
            var x1 = upperleft.X;
            var y1 = upperleft.Y;
            var x2 = lowerright.X;
            var y2 = lowerright.Y;
            var w = Math.Abs(x2 - x1) / 2;
            var h = Math.Abs(y2 - y1) / 2;

            const int k_skipPlanes = 10;
            // Skips a tenth of the planes at each end. A depth under 10 skips none.
            int gopast = depth / k_skipPlanes;

            for (var i = gopast; i < depth - gopast; ++i)
            {
                var d = (float)i / depth;
                _vertices.AddVertex(new Vertex6(-w, h, 0.00f, x1, y1, d));
                _vertices.AddVertex(new Vertex6(w, h, 0.00f, x2, y1, d));
                _vertices.AddVertex(new Vertex6(-w, -h, 0.00f, x1, y2, d));
                _vertices.AddVertex(new Vertex6(-w, -h, 0.00f, x1, y2, d));
                _vertices.AddVertex(new Vertex6(w, h, 0.00f, x2, y1, d));
                _vertices.AddVertex(new Vertex6(w, -h, 0.00f, x2, y2, d));
            }

            // Used to normalize the score. For example, a depth of 64 gives 52.
            _planeCount = depth - 2 * gopast;
        }
    }
}
