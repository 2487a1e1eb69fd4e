/*
 * Base for drawing models that lie flat in their own z = 0 plane. A mouse position is projected
 * onto that plane as carried into world space, mapped back into model space, and handed as a 2D
 * point to the subclass's DoesIntersectInPlane test. To be visible, the world plane must be
 * parallel to the container's drawing plane and the model's world center must lie inside both
 * clipping planes. Group-volume views skip those checks and always show the model.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public abstract class PlanarModel : DrawingModel
    {
        #region Constructors

        protected PlanarModel()
        {
        }

        #endregion

        public abstract bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container);

        /// <summary>
        /// Normal +Z with distance 0 is the model's z = 0 plane, so dropping Z after mapping a
        /// point into model space keeps it within the plane.
        /// </summary>
        Plane _plane = new Plane(Vector3.UnitZ, 0);
        /// <summary>
        /// plane in model-space
        /// </summary>
        public Plane Plane
        {
            get { return _plane; }
        }
        /// <summary>
        /// plane in world-space
        /// </summary>
        public Plane WorldPlane
        {
            get { return Plane.Transform(_plane, ToWorldTransform); }
        }

        public void SetReferenceCoordinateSystemTransform(Vector3 imagePosition, Vector3 imageOrientationX, Vector3 imageOrientationY, float colSpacing, float rowSpacing)
        {
            // Replaces the whole parent transform, so any earlier placement of the model is
            // discarded.
            ToParentTransform = Matrix.ReferenceCoordinateSystemTransform(imagePosition, imageOrientationX, imageOrientationY, colSpacing, rowSpacing);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            if ((container.FixedView & FixedView.GroupVolume) != 0)
            {
                return true;
            }

            bool isParallel = Plane.Parallel(WorldPlane, container.DefaultDrawingPlane);
            if (!isParallel)
                return false;
            // Both dot products must be zero or negative, meaning WorldCenter is on the inner side
            // of the front and the back clipping plane.
            bool isVisible = Plane.DotCoordinate(container.FrontClippingPlane, WorldCenter) <= 0 && Plane.DotCoordinate(container.BackClippingPlane, WorldCenter) <= 0;
            return isVisible;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, WorldPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            Vector3 world = MouseToWorld(mousePoint, container);
            world = Vector3.TransformCoordinate(world, FromWorldTransform);
            var p = new Vector2(world.X, world.Y);
            return DoesIntersectInPlane(p, container);

        }

        public Vector2 WorldToPlane(Vector3 worldPt)
        {
            Vector3 tmp = Vector3.TransformCoordinate(worldPt, FromWorldTransform);
            return new Vector2(tmp.X, tmp.Y);
        }


    }
}
