/*
 * Keeps one shared instance holding two in-memory caches. One stores histograms keyed by series
 * UID and merges them as more arrive; the other stores window and level values per image, grouped
 * by study UID. Entries stay until the matching Remove call drops them.
 */
using System.Collections.Generic;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// A plain holder for one window and level pair; the cache stores the instance it is given, not
    /// a copy.
    /// </summary>
    public class WindowLevelInfo {
        public int Window { get; set; }
        public int Level { get; set; }
    }

    public class WindowLevelCacheUtil {
        /// <summary>
        /// The private constructor and the static readonly field make Instance the only object.
        /// </summary>
        private WindowLevelCacheUtil() { }

        private static readonly WindowLevelCacheUtil _Instance = new WindowLevelCacheUtil();

        public static WindowLevelCacheUtil Instance {
            get { return _Instance; }
        }

        private Dictionary<string, Dictionary<string, WindowLevelInfo>> _WindowLevelCache = new Dictionary<string, Dictionary<string, WindowLevelInfo>>();
        private Dictionary<string, IHistogram> _seriesHistograms = new Dictionary<string, IHistogram>();

        /// <summary>
        /// The first histogram for a series is stored as is, and later ones are merged into it
        /// through AddHistogram. The caller's first object therefore becomes the running total.
        /// </summary>
        public void AddHistogramData(string seriesUID, IHistogram histogram) {
            IHistogram tempHistogram;
            if (_seriesHistograms.TryGetValue(seriesUID, out tempHistogram)) {
                tempHistogram.AddHistogram(histogram);
            }
            else {
                _seriesHistograms.Add(seriesUID, histogram);
            }
        }

        /// <summary>
        /// Returns null when no histogram has been added for the series.
        /// </summary>
        public IHistogram GetHistogramData(string seriesUID) {
            IHistogram tempHistogram;
            if (_seriesHistograms.TryGetValue(seriesUID, out tempHistogram)) {
                return tempHistogram;
            }
            return null;
        }

        public void RemoveHistogramCache(string seriesUID) {
            _seriesHistograms.Remove(seriesUID);
        }

        /// <summary>
        /// Null UIDs are ignored. The first value cached for an image wins, and later calls for the
        /// same study and image leave it unchanged.
        /// </summary>
        public void CacheImageWindowLevelInfo(string studyUID, string imageInstanceUID, WindowLevelInfo windowLevelInfo) {
            if (studyUID == null || imageInstanceUID == null) return;

            if (!_WindowLevelCache.ContainsKey(studyUID)) {
                _WindowLevelCache[studyUID] =  new Dictionary<string, WindowLevelInfo>();
            }
            if (!_WindowLevelCache[studyUID].ContainsKey(imageInstanceUID)) {
                _WindowLevelCache[studyUID][imageInstanceUID] = windowLevelInfo;
            }
        }

        /// <summary>
        /// A null study gives null; a known study with a null image UID throws from ContainsKey.
        /// </summary>
        public WindowLevelInfo GetImageWindowLevelInfo(string studyUID, string imageInstanceUID) {
            if (studyUID != null) {
                if (_WindowLevelCache.ContainsKey(studyUID) && _WindowLevelCache[studyUID].ContainsKey(imageInstanceUID)) {
                    return _WindowLevelCache[studyUID][imageInstanceUID];
                }
            }
            return null;
        }

        /// <summary>
        /// Drops every image entry for the study at once; an unknown study does nothing.
        /// </summary>
        public void RemoveStudyWindowLevelCache(string studyUID) {
            if (_WindowLevelCache.ContainsKey(studyUID)) {
                _WindowLevelCache.Remove(studyUID);
            }
        }

    }
}
