/*
 * Collects window widths and centers from a display set's files and reduces them to medians and
 * distinct-value counts. InitializeOnFirstPass must run before the other methods, because the
 * lists are null until it does.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Documents.Internal
{
    /// <summary>
    /// The class gathers up all the relevant data from all the different files that can be in a display set, and allows for
    /// us to guess what the most appropriate window width and center is for a given image
    /// </summary>
    public class DisplaySetWinLevelTrackingData
    {
        public bool _initialized = false;
        public int? _lastWindowCenter;
        public int? _lastWindowWidth;
        public string _lastWindowLevelInfo;
        public List<int> _widths;
        public List<int> _centers;
        public DicomImageView.WindowLevelValueType WindowLevelValueType;
        public static int _instanceCount = 0;

        public bool FinalizedWindowLevel = false;

        /// <summary>
        /// Only the first call has an effect. It bumps the shared static instance counter, creates
        /// empty lists and sets the value type to series level. Later calls keep what has already
        /// been collected.
        /// </summary>
        public void InitializeOnFirstPass()
        {
            if (!_initialized)
            {
                _instanceCount++;
                _initialized = true;
                _widths = new List<int>();
                _centers = new List<int>();
                WindowLevelValueType = DicomImageView.WindowLevelValueType.FromSeriesLevel;
            }
        }

        /// <summary>
        /// Sorts _widths in place. An odd count returns the middle value. An even count averages
        /// the two middle values with integer division, so 400 and 401 give 400. An empty list
        /// gives 0.
        /// </summary>
        public int WidthMedian()
        {
            _widths.Sort();
            if (_widths.Count > 0)
            {
                if (_widths.Count % 2 == 1)
                    return _widths[_widths.Count / 2];
                return (_widths[_widths.Count / 2] + _widths[_widths.Count / 2 - 1]) / 2;
            }
            return 0;
        }

        /// <summary>
        /// Counts distinct widths, so 400, 400, 1500 gives 2.
        /// </summary>
        public int UniqueWidths()
        {
            HashSet<int> uniqueWidths = new HashSet<int>(_widths);
            return uniqueWidths.Count;
        }

        /// <summary>
        /// Uses the same median rule as WidthMedian, applied to centers, which are also sorted in
        /// place.
        /// </summary>
        public int CenterMedian()
        {
            _centers.Sort();
            if (_centers.Count > 0)
            {
                if (_centers.Count % 2 == 1)
                    return _centers[_centers.Count / 2];
                return (_centers[_centers.Count / 2] + _centers[_centers.Count / 2 - 1]) / 2;
            }
            return 0;
        }

        public int UniqueCenters()
        {
            HashSet<int> uniqueCenters = new HashSet<int>(_centers);
            return uniqueCenters.Count;
        }
    }
}
