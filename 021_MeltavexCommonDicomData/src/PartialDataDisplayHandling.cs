namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This enum labels how to handle missing data within a datset.
    /// </summary>
    public enum PartialDataDisplayHandling
    {
        /// <summary>
        /// Should not be used, indicated as such for incoming datasets.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Not currently in use. Means that display of the set of image contents 
        /// cannot be adapted to partial data, and the layout of the image contents 
        /// should be maintained. Empty image positions in the tile layout may be 
        /// left blank or filled with some meaningless filler. Missing images in a 
        /// stack shall be skipped in the presentation.
        /// </summary>
        MaintainLayout = 1,

        /// <summary>
        /// Means a existing layout should be presented and placeholders 
        /// will be added for missing data in a set.
        /// </summary>
        AdaptLayout = 2,
        DisplayInStudyLayoutOrientation
    }
}
