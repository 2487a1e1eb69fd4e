namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Direction to sort in.
    /// </summary>
    public enum SortingDirection
    {
        /// <summary>
        /// From low no high
        /// </summary>
        Increasing,

        /// <summary>
        /// From high to low
        /// </summary>
        Decreasing,
        NA
    }
}
