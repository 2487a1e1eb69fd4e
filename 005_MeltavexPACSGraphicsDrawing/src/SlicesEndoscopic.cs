/*
 * Draws the volume texture onto the endoscopic camera's shell geometry, in perspective views only.
 * SetupEffect adds edge clipping, the spherical-coordinate flag and panorama bounds to the base
 * parameters. Draw picks the panorama or Cartesian shell from the camera and renders it in camera
 * space.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    //--------------------------------------

    public class SlicesEndoscopic : SlicesBase
    {
        public SlicesEndoscopic()
        {
            VisibleViews = FixedView.GroupPerspective;
        }

        protected override ITexture3DParams SetupEffect(IRenderer renderer, IDrawingContainer container)
        {
            ITexture3DParams par = base.SetupEffect(renderer, container);
            par.ClipTextureEdge = true;

            // This flag must agree with Draw, which selects PanoramaVertices when it is set.
            par.UseSphericalCoord = container.ViewSettings.SphericalCoord;

            if (container.ViewSettings.ProjectionType == ProjectionType.Panorama)
            {
                par.Panorama.DoPanorama = true;

                // The bounds depend on the viewport size, so they are recomputed on every draw.
                IPanoramaParams panoPar =
                    container.ViewSettings.CalculatePanoramaParams(
                    container.Viewport.Width, container.Viewport.Height);


                par.Panorama.AzmithBounds = panoPar.AzmithBounds;
                par.Panorama.InclinationBounds = panoPar.InclinationBounds;
                par.Panorama.RadiusBounds = panoPar.RadiusBounds;
            }

            par.ClipHighlightTexture = null;
            return par;
        }

        public override void Draw(ImageDrawingArgs e)
        {

            IDrawingContainer container = e.Container;

            CameraEndoscopic curve = container.Camera as CameraEndoscopic;

            // Only an endoscopic camera supplies shell vertices, so any other camera draws
            // nothing.
            if (curve == null)
                return;

            IVertexList3D verts;

            if (container.ViewSettings.SphericalCoord)
                verts = curve.PanoramaVertices;
            else
                verts = curve.Vertices;


            if (verts == null)
                return;

            ITexture3DParams par = SetupEffect(e.Renderer, container);

            par.Renderer.WorldTransform = Matrix.Identity;

            // Shell vertices are built around the origin, so an identity world transform and a
            // fixed view looking along +Z with +Y up render them in camera space.
            par.Renderer.ViewTransform =
                Matrix.LookAtRH(Vector3.Zero, Vector3.UnitZ, Vector3.UnitY);
            
            par.Renderer.ProjectionTransform = container.ProjectionTransform;

            // Maps camera-space shell points through world space into the volume cube's texture
            // coordinates.
            par.Volume.TextureTransform =
                container.Camera.ToWorldTransform * _image3d.Cube.FromWorldTransform;

            par.Vertices3D = verts;


            e.Renderer.Draw(par);
        }
    }
}
