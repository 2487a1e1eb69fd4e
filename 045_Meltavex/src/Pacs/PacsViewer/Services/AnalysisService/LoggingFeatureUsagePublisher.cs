/*
 * A publisher whose two Publish overloads accept feature usage data and do nothing with it.
 */
using System.Collections.Generic;
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    sealed class LoggingFeatureUsagePublisher : IPublisher<FeatureUsageInfo>
    {
        public void Publish(FeatureUsageInfo data)
        {}

        public void Publish(IEnumerable<FeatureUsageInfo> data)
        {}
    }
}
