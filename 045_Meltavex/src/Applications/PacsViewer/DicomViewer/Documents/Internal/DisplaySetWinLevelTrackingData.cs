/*
 * Holds the window widths and centers sampled while a display set loads and turns them into
 * medians. It also keeps the last sampled values, their summary text and flags that the display
 * set reads and writes directly. InitializeOnFirstPass has to run before the count and median
 * methods, because the lists start out null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Documents.Internal
{
    public class DisplaySetWinLevelTrackingData
    {
        //data structures that we use to compute median values and such

        public DisplaySetWinLevelTrackingData()
        {
           
        }

        /// <summary>
        /// Creates the lists only once, so later calls keep the samples already collected.
        /// </summary>
        public void InitializeOnFirstPass()
        {
            if (_widths == null)
            {
                _widths = new List<int>();
                _centers = new List<int>();
            }
        }
        /// <summary>
        /// Counts distinct values; both count methods need the lists to exist.
        /// </summary>
        public int UniqueWidths()
        {
            return _widths.Distinct().ToList().Count;
        }

        public int UniqueCenters()
        {
            return _centers.Distinct().ToList().Count;
        }

        /// <summary>
        /// Median of a sorted copy. Odd counts take the middle value, so [3, 1, 2] gives 2. Even
        /// counts average the two middle values and truncate toward zero, so [1, 2] gives 1.
        /// Returns 0 when there are no samples.
        /// </summary>
        public int WidthMedian()
        {
            if (UniqueWidths() > 0)
            {
                var sorted = _widths.ToList();
                sorted.Sort();

                int width;
                if ((sorted.Count() % 2) == 0)
                {
                    //even
                    width = (int)(.5f * (sorted[sorted.Count() / 2 - 1] + sorted[sorted.Count() / 2]));
                }
                else
                {
                    //then its odd, mark the center value and we are good
                    width = sorted[((sorted.Count() + 1) / 2) - 1];
                }
                return width;
            }

            Events.DebugEventNotifier.DebugInfo("Requested Width Median from WinLevel data structure, but we have no unique values");
            return 0;
        }

        /// <summary>
        /// Same rule as WidthMedian; for example [-3, -2] averages to -2.5, which truncates to -2.
        /// </summary>
        public int CenterMedian()
        {
            if (UniqueCenters() > 0)
            {
                var sorted = _centers.ToList();
                sorted.Sort();

                int center;
                if ((sorted.Count() % 2) == 0)
                {
                    //even
                    center = (int)(.5f * (sorted[sorted.Count() / 2 - 1] + sorted[sorted.Count() / 2]));
                }
                else
                {
                    //then its odd, mark the center value and we are good
                    center = sorted[((sorted.Count() + 1) / 2) - 1];
                }
                return center;
            }

            // no values

            Events.DebugEventNotifier.DebugInfo("Requested Center Median from WinLevel data structure, but we have no unique values");
            return 0;
        }

        public DicomImageView.WindowLevelValueType WindowLevelValueType { get; set; }

        public bool IsConsistent { get; set; }
        public bool FinalizedCalc { get; set; }
        /// <summary>
        /// Set by the display set once its median has been applied, so the median is applied only
        /// once per load.
        /// </summary>
        public bool FinalizedWindowLevel { get; set; }


        /// <summary>
        /// Last sampled values, null until a sample succeeds; copied to images that are not
        /// sampled.
        /// </summary>
        public int?     _lastWindowCenter = null;
        public int? _lastWindowWidth = null;

        /*these are the tracker variables for the window/center */
        public List<int>    _widths;
        public List<int>    _centers;

        /// <summary>
        /// Summary text from the last sampled image, copied along with its values.
        /// </summary>
        public string _lastWindowLevelInfo;

    }
}
