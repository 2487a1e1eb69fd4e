/*
 * Keeps a usage count per name and, on publish, sends both the raw counts and the per-hour rates
 * to its publisher. TrackFeature creates an entry on first use and increments it; ResetCounts
 * zeroes the counts but keeps the names. Hourly rates divide by the whole hours since
 * ApplicationStartTime. If that is left at its default, elapsed hours are very large and rates
 * come out near zero.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    sealed class FeatureUsageTracker : Model
    {
        private static readonly string Name = string.Empty;

        private Dictionary<string, FeatureUsageInfo> _features;

        private IPublisher<FeatureUsageInfo> Publisher { get; set; }

        #region Constructors

        static FeatureUsageTracker()
        {
            Name = string.Format("FeatureUsage.{0}", ApplicationSettings.ApplicationName);
        }

        public FeatureUsageTracker(IPublisher<FeatureUsageInfo> publisher)
        {
            Publisher = publisher;
            ThrowOnInvalidPropertyName = true;
        }

        #endregion

        public DateTime ApplicationStartTime { get; set; }

        private Dictionary<string, FeatureUsageInfo> InternalFeatures
        {
            get
            {
                if (_features == null)
                {
                    _features = new Dictionary<string, FeatureUsageInfo>();
                }
                return _features;
            }
        }

        public double GetUsageCount(string featureName)
        {
            // Unknown names throw rather than returning zero.
            if (!InternalFeatures.ContainsKey(featureName)) 
                throw new ArgumentException(string.Format("Feature can not be found: {0}.", featureName));

            return InternalFeatures[featureName].Count;
        }

        public void Publish()
        {
            PublishFeatureUsage();
        }

        public void ResetCounts()
        {
            ResetUsageCounts();
        }

        public void TrackError(Exception error)
        {
            throw new NotImplementedException("Since this has been hit, we need to consider the need to implement this function.");
        }

        public void TrackFeature(string value)
        {
            // The first call adds the entry at 0 and the increment below lifts it to 1; each later
            // call adds 1.
            if (!InternalFeatures.ContainsKey(value))
            {
                InternalFeatures.Add(value, new FeatureUsageInfo{ Name = value, Count = 0 });
            }
            var featureInfo = InternalFeatures[value];
            featureInfo.Count = featureInfo.Count + 1;
        }

        private void PublishFeatureUsage()
        {
            if (Publisher != null)
            {
                // Both batches go out under the dictionary lock, which ResetUsageCounts also
                // takes.
                lock(InternalFeatures)
                {
                    Publisher.Publish(InternalFeatures.Values);
                    // This is a second batch, so the publisher receives two separate calls: raw
                    // counts, then rates.
                    Publisher.Publish(GetHourlyUtilizationStats(InternalFeatures.Values));
                }
            }
        }
        private void ResetUsageCounts()
        {
            lock(InternalFeatures)
            {
                // Only the counts change, not the dictionary, so assigning while enumerating Keys
                // is allowed.
                foreach (var key in InternalFeatures.Keys)
                {
                    InternalFeatures[key].Count = 0;
                }
            }
        }
        private IEnumerable<FeatureUsageInfo> GetHourlyUtilizationStats(IEnumerable<FeatureUsageInfo> features)
        {
            var hourly = new List<FeatureUsageInfo>();

            // Example: 2.7 hours elapsed floors to 2, so a count of 10 becomes 5. Under one hour
            // floors to 0 and is raised to 1, so the rate equals the count.
            float hours = (float)Math.Floor((DateTime.Now - ApplicationStartTime).TotalHours);
            if (hours <= 0)
                hours = 1;

            foreach (var featureInfo in features)
            {
                // New objects carry the rates, leaving the tracked counts untouched; their names
                // get the suffix " Hourly utilization".
                var feature = new FeatureUsageInfo
                                  {
                                      Name = string.Format("{0} Hourly utilization", featureInfo.Name),
                                      Count = featureInfo.Count/hours
                                  };
                hourly.Add(feature);
            }
            return hourly;
        }
    }
}
