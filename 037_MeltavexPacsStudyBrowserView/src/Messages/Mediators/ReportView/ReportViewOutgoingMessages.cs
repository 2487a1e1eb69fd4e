/*
 * Holds a single message, RequestReportURL, whose underlying value is 0.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators.ReportView
{
    public enum ReportViewOutgoingMessages
    {
        RequestReportURL
    }
}
