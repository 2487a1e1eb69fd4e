namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Horizontal anchoring of annotation text.
    /// </summary>
    public enum TextAnchorH
    {
        /// <summary>
        /// Stored numbers differ by axis: 0 is Left horizontally but Middle vertically.
        /// </summary>
        Left = 0,
        Middle = 1,
        Right = 2
    }

    /// <summary>
    /// Vertical anchoring of annotation text.
    /// </summary>
    public enum TextAnchorV
    {
        /// <summary>
        /// Middle is 0 here, unlike TextAnchorH, so anchor values must not be swapped between the
        /// two enums.
        /// </summary>
        Middle = 0,
        Top = 1,
        Bottom = 2
    }
}
