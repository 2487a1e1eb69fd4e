/*
 * A fixed cross plane built from a point and a normal, shown only in MPR views where that plane is
 * not parallel to the drawing plane.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class SimpleCrossPlaneModel : CrossPlaneModel
    {
        public SimpleCrossPlaneModel(Vector3 point, Vector3 normal)
        {
            _plane = new Plane(point, normal);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return (container.FixedView & FixedView.GroupMprAny) != 0 && base.IsVisibleInContainer(container);
        }
    }
}
