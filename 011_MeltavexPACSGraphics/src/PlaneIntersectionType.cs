namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Where an object lies against a plane: on the side the normal points away from (Back), on
    /// the side it points to (Front), or across it.
    /// </summary>
    public enum PlaneIntersectionType
    {
        Back = 0,
        Front = 1,
        Intersecting = 2,
    }
}
