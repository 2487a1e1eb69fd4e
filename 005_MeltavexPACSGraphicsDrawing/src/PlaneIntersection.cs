namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// The segment where two planes meet, drawn as a line in world space. It is only shown, never
    /// picked.
    /// </summary>
    public abstract class PlaneIntersection : DrawingModel
    {
        /// <summary>
        /// The segment in world space; Empty when the planes do not meet inside their bounds.
        /// </summary>
        public abstract Line WorldLine { get; }

        public override string Name
        {
            get { return "Plane Intersection"; }
        }

        public override bool ModelValid
        {
            get { return !WorldLine.IsEmpty; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            Line line = WorldLine;
            if (!line.IsEmpty)
            {
                e.Renderer.DrawSimple(DrawingType.LineList, new[] { line.Point1, line.Point2 }, Color);
            }
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return false;
        }
    }
}
