namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The time frames a DateRange offers: a fixed span back from now, a calendar day, a custom
    /// start and end, or no limit.
    /// </summary>
    public enum DateRangeType
    {
        None,
        Custom,
        Yesterday,
        Today,
        Last3Hours,
        Last12Hours,
        Last18Hours,
        Last24Hours,
        Last2Days,
        Last3Days,
        Last7Days,
        Last15Days,
        Last30Days,
        Last90Days,
        All
    }
}
