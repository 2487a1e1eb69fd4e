namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom Enumeration for filtering by attribute presence
    /// </summary>
    public enum FilterByAttributePresence
    {
        /// <summary>
        /// Ignore
        /// </summary>
        Ignore,

        /// <summary>
        /// Present
        /// </summary>
        Present,

        /// <summary>
        /// Absent
        /// </summary>
        Absent,

        /// <summary>
        /// No presence test (a new filter's default): the same as Ignore.
        /// </summary>
        NoValue = Ignore
    }
}
