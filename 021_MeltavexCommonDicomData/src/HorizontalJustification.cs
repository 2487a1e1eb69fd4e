namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom enum for justifying text ( how to layout and textbox type dicom data) 
    /// </summary>
    public enum HorizontalJustification
    {
        /// <summary>
        /// Align text against left side
        /// </summary>
        Left,

        /// <summary>
        /// Align text against right side
        /// </summary>
        Right,

        /// <summary>
        /// Center text alignment
        /// </summary>
        Center,
    }
}
