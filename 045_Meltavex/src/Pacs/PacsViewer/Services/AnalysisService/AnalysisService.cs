/*
 * Feeds feature usage counts into a lazily created FeatureUsageTracker whose publisher logs them
 * as statistics. TrackFeature and Publish both delegate to it, and the start time set here is
 * copied to the tracker for its hourly rates.
 */
using System;
using Meltavex.Instrumentation;
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    internal sealed class AnalysisService : IAnalysisService
    {
        private FeatureUsageTracker _featureUsageTracker;
        private DateTime _applicationStartTime;

        public DateTime ApplicationStartTime
        {
            get { return _applicationStartTime; }
            set
            {
                // Only a changed value is forwarded, and forwarding creates the tracker if it does
                // not exist yet.
                if (_applicationStartTime != value)
                {
                    _applicationStartTime = value;
                    InternalFeatureUsageTracker.ApplicationStartTime = value;
                }
            }
        }

        private FeatureUsageTracker InternalFeatureUsageTracker
        {
            get
            {
                if (_featureUsageTracker == null)
                {
                    // Created on first use by any member, so no tracker exists until something is
                    // tracked, published or timed.
                    _featureUsageTracker = new FeatureUsageTracker(new StatisticFeatureUsagePublisher());
                }
                return _featureUsageTracker;
            }
        }

        #region IAnalysisService members

        public void Publish()
        {
            InternalFeatureUsageTracker.Publish();
        }

        public void TrackFeature(string feature)
        {
            InternalFeatureUsageTracker.TrackFeature(feature);
        }

        #endregion

        #region IStatusProvider

        IAnalysisService IStatusProvider<IAnalysisService>.GetStatus()
        {
            return this;
        }
        void IStatusProvider<IAnalysisService>.ResetStatus()
        {
        }
        #endregion
    }
}
