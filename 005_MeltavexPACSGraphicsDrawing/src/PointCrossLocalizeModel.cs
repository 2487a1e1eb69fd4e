/*
 * Draws a small yellow cross at a world position, shown only while the scene's left-click mode is
 * PointCrossLocalize. Each draw projects the position into the container and draws the cross in
 * window space around it, so its size does not follow the world scale. The model never reports a
 * mouse hit.
 */
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class PointCrossLocalizeModel : DrawingModel
    {
        Vector3 _mouseWorld;
        public Vector3 MouseWorld
        {
            get { return _mouseWorld; }
            set { _mouseWorld = value; }
        }

        private int _scale = 10;
        /// <summary>
        /// Four segments run from 1 to 3 units along +X, -X, +Y and -Y, leaving a gap around the
        /// centre. With _scale at 10, they span 10 to 30 units from the projected point.
        /// </summary>
        private Vector3[] _vertices = { new Vector3(1, 0, 0), new Vector3(3, 0, 0), new Vector3(-1, 0, 0), new Vector3(-3, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 3, 0), new Vector3(0, -1, 0), new Vector3(0, -3, 0) };

        public PointCrossLocalizeModel(Vector3 mouseWorld)
        {
            DrawType = DrawType.Tool;
            Color = PixelValue.Yellow;
            _mouseWorld = mouseWorld;
            ToParentTransform = Matrix.Identity;
            VisibleViews = FixedView.Coronal | FixedView.Axial | FixedView.Sagittal | FixedView.ThreeD | FixedView.Endoscopic | FixedView.Panorama | FixedView.ThreeDMIP;//NOTE: FusionViews are hidden because we want to hide tools and pointers from volume shaders
        }
        #region DrawingModel Implementation
        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                Vector3 pos = e.Container.ProjectPoint(_mouseWorld);
                ISimpleParams param = e.Renderer.NewSimpleParams() as ISimpleParams;
                param.Color = this.Color;
                // Scaling comes before translation, so the cross is sized about its own origin
                // before moving to the projected point; the point's Z is dropped.
                param.Renderer.WorldTransform = Matrix.Scaling(_scale, _scale, 1) * Matrix.Translation(pos.X, pos.Y, 0);
                param.Renderer.ViewTransform = Matrix.Identity;
                // With an identity view and a projection from window space, the vertices are read
                // as window coordinates rather than world ones.
                param.Renderer.ProjectionTransform = e.Container.Viewport.FromWindowTransform;
                (param as IVertex3DParams).SetVertices3D(_vertices, DrawingType.LineList);
                e.Renderer.Draw(param);
            }
        }

        public override bool ModelValid
        {
            get { return true; }
        }

        public override string Name
        {
            get { return "Point Cross Localize"; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return container.Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Always false, so clicks pass through the marker.
            return false;
        }
        #endregion
    }
}
