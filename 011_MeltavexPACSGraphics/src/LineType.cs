namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// What range of a <see cref="Line"/> holds points.
    /// </summary>
    public enum LineType
    {
        Empty,
        Line,
        Ray,
        Segment,
    }
}
