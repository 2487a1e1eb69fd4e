namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// THe sorting strategy to use to order a dataset.
    /// </summary>
    public enum SortByCategory
    {
        /// <summary>
        /// No particular sorting category
        /// </summary>
        None,

        /// <summary>
        /// SLice Location * normal direction
        /// </summary>
        AlongAxis,

        /// <summary>
        /// By the time the data was acquired
        /// </summary>
        ByAcqTime,
        NA
    }
}
