namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Image set selector category. whether we're selecting something meaningfull like Time i/e 1 week ago.
    /// </summary>
    public enum ImageSetSelectorCategory
    {
        /// <summary>
        /// The time of the image set selection in relation to the time of the current image set.
        /// </summary>
        RelativeTime,

        /// <summary>
        /// If the image set selection is based on abstract priors.
        /// </summary>
        AbstractPrior,
        NA
    }
}
