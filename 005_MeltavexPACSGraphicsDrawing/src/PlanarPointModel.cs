namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// A point handle lying in the plane of its parent planar shape: its position is given in
    /// plane coordinates, and dragging keeps it on the parent's plane.
    /// </summary>
    public class PlanarPointModel : PointModel
    {
        /// <summary>
        /// Size is in screen pixels, as for PointModel.
        /// </summary>
        public PlanarPointModel(float size)
            : base(size)
        {
        }

        /// <summary>
        /// location of the point in the parent's plane (z = 0)
        /// </summary>
        public new Vector2 InParentPosition
        {
            get
            {
                Vector3 p = base.InParentPosition;
                return new Vector2(p.X, p.Y);
            }
            set
            {
                base.InParentPosition = new Vector3(value, 0);
            }
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // The mouse is projected onto the parent shape's plane when there is one.
            PlanarModel parent = Parent as PlanarModel;
            if (parent == null)
            {
                return base.MouseToWorld(mousePoint, container);
            }
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, parent.WorldPlane);
        }
    }
}
