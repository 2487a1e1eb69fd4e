/*
 * Request for one study's report, with callbacks for a URL, PDF or text result, an
 * unverified-report notice, cancelling, and a verified version, plus an integer context.
 */
using System;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace  Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class RelatedStudyReport
    {
        public BrowserStudyModel Study;
        public Action<object> URLResults;
        public Action<object> PDFResults;
        public Action<object> ReportText;
        public Action ShowUnverifiedReportMessage;
        public Action CancelReport;
        public Action ReportVerisionVerified;
        public int Context;
    }
}
