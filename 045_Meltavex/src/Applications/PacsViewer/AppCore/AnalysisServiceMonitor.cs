/*
 * Monitors the analysis service's status through the base status-monitor machinery under a fixed
 * monitor name, polling every 60 minutes and publishing each status it receives.
 */
using Meltavex.Instrumentation;
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Applications.PacsViewer.AppCore
{
	/// <summary>
	/// A status monitor for the status of the PacsViewer Analysis Service.
	/// </summary>
	internal sealed class AnalysisServiceMonitor :
		StatusMonitor<IAnalysisService>
	{
        private static readonly string Name = "AnalysisService Monitor";

        public AnalysisServiceMonitor(IStatusProvider<IAnalysisService> statusProvider)
            :base(Name,statusProvider)
		{
			((IntervalBasedMonitorConfiguration)MyConfiguration).UpdateEveryXMinutes = 60;
		}


        /// <summary>
        /// Called with each status obtained from the provider, and only forwards it by publishing
        /// it.
        /// </summary>
        protected override void ProcessStatus(IAnalysisService status)
        {
            status.Publish();
        }
	}
}
