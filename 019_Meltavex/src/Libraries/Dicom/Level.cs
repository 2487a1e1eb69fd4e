namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Query/retrieve level.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Ordered from broadest to narrowest, so a numerically higher level is more specific.
        /// </summary>
        PATIENT = 0,
        STUDY = 1,
        SERIES = 2,
        IMAGE = 3
    }
}
