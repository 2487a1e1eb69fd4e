/*
 * Holds one named usage figure and raises property-change notifications only when Count or Name
 * actually change.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    public class FeatureUsageInfo : Model
    {
        private double _count;

        /// <summary>
        /// Gets or sets the usage count of a feature.
        /// </summary>
        public double Count
        {
            get { return _count; }
            set
            {
                // Assigning the current value skips the range check, so nothing throws and no
                // notification fires.
                if(_count != value)
                {
                    // Counts may hold fractional values, such as hourly rates, but never
                    // negatives.
                    if (value < 0)
                        throw new ArgumentException("value must be greater than, or equal to, zero.");
                    _count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// Gets or sets the feature name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Names compare under the current culture, and Name starts as an empty string.
                if(!string.Equals(_name, value, StringComparison.CurrentCulture))
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private string _name = string.Empty;
    }
}
