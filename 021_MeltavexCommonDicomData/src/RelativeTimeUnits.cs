namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom Enumeration for relative time units
    /// </summary>
    public enum RelativeTimeUnits
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown rather than Seconds.
        /// </summary>
        Unknown,

        Seconds,

        Minutes,

        Hours,

        Days,

        Weeks,

        Months,

        Years,
        NA
    }
}
