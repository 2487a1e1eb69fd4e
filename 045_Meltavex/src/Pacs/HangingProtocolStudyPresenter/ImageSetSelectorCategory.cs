namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// Designates the category of an ImageSetSelector so that the system can properly
    /// interpret the comparison operator property and the values of the ImageSetSelector.
    /// </summary>
    public enum ImageSetSelectorCategory
    {
        /// <summary>
        /// Indicates that the ImageSetSelector involves a numeric value relating to time.
        /// </summary>
        RelativeTime,

        /// <summary>
        /// Indicates that the ImageSetSelector involves a categorical value relating to
        /// time.
        /// </summary>
        AbstractPrior,
    }
}
