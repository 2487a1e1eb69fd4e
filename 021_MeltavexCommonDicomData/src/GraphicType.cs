namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Specifies the shape of the graphic
    /// </summary>
    public enum GraphicType
    {
        /// <summary>
        /// Lineless group marker
        /// </summary>
        Point,

        /// <summary>
        /// Polyline
        /// </summary>
        Polyline,

        /// <summary>
        /// Catmull-Rom spline
        /// </summary>
        Interpolated,
        
        /// <summary>
        /// Circle and Ellipse come after the three shapes documented above, so their values are 3
        /// and 4.
        /// </summary>
        Circle,

        Ellipse,
    }
}
