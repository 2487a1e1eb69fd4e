/*
 * Holds the data for one series in the study browser: identifiers, description, modality, counts,
 * flags and a dataset kind. It raises no change notifications, so bound views see edits only when
 * they re-read the object.
 */
using System;
using System.ComponentModel;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Models.Series
{
    public class BrowserSeriesModel
    {
        /// <summary>
        /// Stored as a byte. Unknown is 0, so a new model reports Unknown until Type is set.
        /// </summary>
        public enum DatasetType : byte
        {
            Unknown = 0,
            Image = 1,
            StructuredReport = 2,
            PresentationState = 3,
            WaveForm = 4,
            Doc = 5,
            MeltavexDiagnosticReport = 6
        }

        #region Fields and Properties

        public long ID { get; set; }
        public string SeriesID { get; set; }
        public string Description { get; set; }
        public string Modality { get; set; }
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// Formatted on every read with the current culture's general date-and-time pattern.
        /// </summary>
        public string ModifiedDateString
        {
            get { return ModifiedDate.ToString(System.Globalization.CultureInfo.CurrentCulture); }
        }
        public string SeriesUid { get; set; }
        public string StudyUid { get; set; }
        public bool HasCriticalFindings { get; set; }
        public int ImageCount { get; set; }
        public string Manufacturer { get; set; }
        public bool IsKeyImages { get; set; }
        public DatasetType Type { get; set; }
        #endregion
    }
}
