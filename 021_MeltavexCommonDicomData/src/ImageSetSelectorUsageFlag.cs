namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Enumeration for Image Set Selector Usage Flag
    /// </summary>
    public enum ImageSetSelectorUsageFlag
    {
        /// <summary>
        /// If the image sets match.
        /// </summary>
        Match,

        /// <summary>
        /// If the image sets do not match.
        /// </summary>
        NoMatch,
        All
    }
}
