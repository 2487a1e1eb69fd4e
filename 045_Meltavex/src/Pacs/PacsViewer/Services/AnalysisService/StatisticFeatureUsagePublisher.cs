/*
 * Turns feature usage figures into one logged statistic per call, named FeatureUsage. followed by
 * the application name, with one property per feature.
 */
using System.Collections.Generic;
using Meltavex.Common.Configuration;
using Meltavex.Instrumentation;
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    class StatisticFeatureUsagePublisher : IPublisher<FeatureUsageInfo>
    {
        private static readonly string StatisticName = string.Empty;

        static StatisticFeatureUsagePublisher()
        {
            StatisticName = string.Format("FeatureUsage.{0}", ApplicationSettings.ApplicationName);
        }

        public void Publish(FeatureUsageInfo data)
        {
            // A single item is wrapped in a list so both overloads produce the same statistic
            // shape.
            Publish(new List<FeatureUsageInfo> { data });
        }

        public void Publish(IEnumerable<FeatureUsageInfo> data)
        {
            var statistic = new Meltavex.Instrumentation.Statistic(StatisticName, true);

            foreach (var feature in data)
            {
                // Each feature becomes a name and count property, added in the order given.
                statistic.AddProperty(new Statistic.StatisticProperty(feature.Name, feature.Count));
            }
            Logging.Default.Statistic(statistic);
        }
    }
}
