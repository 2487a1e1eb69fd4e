/*
 * Looks up a monitor's counter by exact name; it returns null if the name is absent or the counter
 * is another type.
 */
using System.Linq;
using Meltavex.Pacs.RequestProcessor;

internal static class PerformanceCounterExtensions
{
  #region Public Methods
  public static PerformanceMonitorCounter FindCounter(this IPerformanceMonitor performanceMonitor, string name)
  {
    return performanceMonitor.PerformanceCounters.SingleOrDefault(m => m.Name == name) as PerformanceMonitorCounter;
  }
  #endregion
}
