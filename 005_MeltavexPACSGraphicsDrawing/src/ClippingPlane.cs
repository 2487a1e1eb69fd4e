namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// One of the six draggable planes of the scene's clipping box; the 3D view clips the volume
    /// with it.
    /// </summary>
    public class ClippingPlane : BoxPlane
    {
        internal ClippingPlane(Plane p)
            : base(p)
        {
        }

        public override string Name
        {
            get
            {
                return "Clipping Plane";
            }
        }
    }
}
