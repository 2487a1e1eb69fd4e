/*
 * A group node that draws nothing and is never hit by the mouse, yet reports itself visible in
 * every container and is always valid.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class ModelCollection : DrawingModel
    {
        public override bool ModelValid
        {
            get { return true; }
        }
        public override string Name
        {
            get { return "Group"; }
        }
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return false;
        }
        public override void Draw(ImageDrawingArgs e)
        {

        }
    }
}
