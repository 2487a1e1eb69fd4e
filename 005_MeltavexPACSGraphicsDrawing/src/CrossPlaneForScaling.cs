namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// This is used by the GroupedMprOrtho fixed views to stretch the ortho planes 
    /// to match the aspect radio of each ortho view (the CrossPlaneModel normally acts
    /// like a camera pseudo-plane, and is not meant to have a Scale applied to it)
    /// 
    /// This is not meant to be added to the Scene - merely used to hold scale settings
    /// 
    /// </summary>
    public class CrossPlaneForScaling : CrossPlaneModel
    {
        public CrossPlaneForScaling()
        {
            this.DrawType = DrawType.Tool;
            this.Color = PixelValue.Blue;
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // Visible only in GroupMprOrtho views, and also requires the base class's own
            // visibility test.
            return ((container.FixedView & FixedView.GroupMprOrtho) != 0) && base.IsVisibleInContainer(container);
        }

        public override Graphics.Plane CrossPlane
        {
            // A fixed plane through the origin facing +Z. The base CrossPlane is not used here.
            get { return new Plane(Vector3.Zero, Vector3.UnitZ); }
        }

        public override string Name
        {
            get { return "Volume Stretcher"; }
        }
    }
}
