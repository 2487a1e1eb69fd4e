namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// What data will be displayed by the control.
    /// </summary>
    public enum DisplayDataType {
        /// <summary>
        /// The full resolution data as stored in the study (may be compressed).
        /// </summary>
        Full = 0,
        /// <summary>
        /// Interpolated data for display at any size.
        /// </summary>
        Interpolated = 1,
        /// <summary>
        /// Data that is a portion of the whole image.  The coordinates for the
        /// portion are specified elsewhere.
        /// </summary>
        Partial = 2
    }
}
