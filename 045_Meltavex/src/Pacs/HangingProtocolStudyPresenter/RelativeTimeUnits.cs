namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    /// <summary>
    /// Indicates the units of time in which a relative time is specified.
    /// </summary>
    public enum RelativeTimeUnits
    {
        /// <summary>
        /// Unit of time could not be determined or was not specified.
        /// </summary>
        Unknown,

        /// <summary>
        ///  Second
        /// </summary>
        Seconds,

        /// <summary>
        /// Minute. 60 seconds.
        /// </summary>
        Minutes,

        /// <summary>
        /// Hour. 60 minutes.
        /// </summary>
        Hours,

        /// <summary>
        /// Day. 24 hours.
        /// </summary>
        Days,

        /// <summary>
        /// Week. 7 days.
        /// </summary>
        Weeks,

        /// <summary>
        /// Month. ~30 days (calendar month obeyed)
        /// </summary>
        Months,

        /// <summary>
        /// Year. ~365 days (leap year obeyed)
        /// </summary>
        Years,
    }
}
