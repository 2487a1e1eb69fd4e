/*
 * Marker for a single point, drawn as a dot of a given size at the model origin, with its location
 * held in ToParentTransform. It is not drawn until a position is set through InParentPosition, as
 * OnClickCreate does from a click, or until SetModelValid is called. While invalid it reports a
 * hit at every mouse position. Once valid, hits are tested against a sphere scaled to screen
 * pixels.
 */
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class PointModel : DrawingModel
    {
        public PointModel()
        {

        }
        public PointModel(float size)
        {
            _size = size;
        }
        public override string Name
        {
            get { return "Point"; }
        }

        ITexture2D _texture;
        public float Size
        {
            get { return _size; }
            set { _size = value; }
        }
        public ITexture2D Texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
        /// <summary>
        /// location of point in model-parent space
        /// </summary>
        public Vector3 InParentPosition
        {
            get
            {
                return Vector3.TransformCoordinate(InternalCenter, ToParentTransform);
            }
            set
            {
                // Builds a translation-only transform, dropping any rotation or scale the parent
                // transform had, and marks the point valid.
                ToParentTransform = Matrix.Translation(value);
                _pointValid = true;
            }
        }

        bool _pointValid = false;
        /// <summary>
        /// When set, the point ignores the clipping planes and shows on every slice, but still not
        /// in group-volume views.
        /// </summary>
        bool _showOnAllSlices = false;
        public bool ShowOnAllSlices
        {
            get { return _showOnAllSlices; }
            set { _showOnAllSlices = value; }
        }
        

        float _size = 10f;
        public override bool ModelValid
        {
            get
            {
                return _pointValid;
            }
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                e.Renderer.DrawDot(Vector3.Zero, Size, Color, Texture, ToWorldTransform);
            }
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (!ModelValid)
            {
                // An unplaced point reports a hit at every mouse position and shows the right-drag
                // cursor.
                Cursor = RightDragCursor;
                return true;
            }
            Ray ray = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            // The ray is mapped by FromWorldTransform so it can be tested against a sphere centred
            // on the origin, where the dot is drawn.
            ray = Ray.TransformNormal(ray, FromWorldTransform);

            // The radius grows with the dot size and with the world size of one screen pixel at
            // the center. For example, size 10, pixel size 0.5 and scale 1 give a radius of 10.
            float radiusInWorldPixels = UniformScaleComponent * container.GetScreenPixelSize(WorldCenter) * _size * 2;
            BoundingSphere bs = new BoundingSphere(Vector3.Zero, radiusInWorldPixels);
            float intersectionDistance;
            if (Ray.Intersects(ray, bs, out intersectionDistance))
            {
                Cursor = DefaultCursor;
                return true;
            }

            return false;
        }

        public override void OnClickCreate(MouseDrawingArgs args)
        {
            InParentPosition = args.WorldCurrent;
            SetCursor();
            ChangeSignal.Fire(args.DrawingContainer, true);
        }
       
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // Points are hidden in group-volume views, the opposite of PlanarModel, which always
            // shows there.
            if ((container.FixedView&FixedView.GroupVolume) != 0)
            {
                return false;
            }
            if (_showOnAllSlices)
            {
                return true;
            }
            bool isVisible = Plane.DotCoordinate(container.FrontClippingPlane, WorldCenter) <= 0 && Plane.DotCoordinate(container.BackClippingPlane, WorldCenter) <= 0;
            return isVisible;
        }
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // Projects onto the container's drawing plane, since a point has no plane of its own.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
        void SetCursor()
        {
            Cursor = ModelFinished ? Cursors.Hand : Cursors.Cross;
        }
        public void SetModelValid()
        {
            _pointValid = true;
        }
    }
}
