namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Scroll direction consideration /
    /// </summary>
    /// <example>
    /// When an Image Box is configured to stack multiple images or overlays, the Image/Overlay Box Tiling Module 
    /// [Image/Overlay Box Tiling] shall be present to convey details of the Image Box scrolling direction.
    /// Defined
    /// CID 2111 Scroll Direction
    /// <item>HORIZONTAL</item>
    /// <item>VERTICAL</item>
    /// </example>
    public enum ImageBoxScrollDirection
    {
        /// <summary>
        /// Pending or upcoming data
        /// </summary>
        Unknown,

        /// <summary>
        /// Vertical scrollable data
        /// </summary>
        Vertical,

        /// <summary>
        /// Horizontal scrollable data
        /// </summary>
        Horizontal
    }
}
