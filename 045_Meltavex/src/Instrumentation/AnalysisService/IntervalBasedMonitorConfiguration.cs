namespace Meltavex.Instrumentation.AnalysisService
{
    /// <summary>
    /// How often a status monitor processes the status of its provider.
    /// </summary>
    public class IntervalBasedMonitorConfiguration
    {
        public IntervalBasedMonitorConfiguration()
        {
            UpdateEveryXMinutes = 1;
        }

        public int UpdateEveryXMinutes { get; set; }
    }
}
