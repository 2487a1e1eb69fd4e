using System;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Models.PreliminaryImpressions
{
    /// <summary>
    /// One preliminary report entry of a study: who wrote it and when, its result and comment.
    /// </summary>
    public class PreliminaryImpression
    {
        public string StudyUID { get; set; }
        public string PatiendID { get; set; }
        public string PatientGroup { get; set; }
        public string AuthenticatedUserName { get; set; }
        public DateTime ReportChangeDate { get; set; }
        public string Result { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// The study the entry was written for; the host refreshes that study once the entry is saved.
        /// </summary>
        public BrowserStudyModel SelectedStudy { get; set; }
    }
}
