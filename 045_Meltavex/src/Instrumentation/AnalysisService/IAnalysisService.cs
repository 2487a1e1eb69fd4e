using System;

namespace Meltavex.Instrumentation.AnalysisService
{
    /// <summary>
    /// Counts how often the program's features are used and publishes the counts.
    /// </summary>
    public interface IAnalysisService : IStatusProvider<IAnalysisService>
    {
        DateTime ApplicationStartTime { get; set; }

        void Publish();

        void TrackFeature(string feature);
    }
}
