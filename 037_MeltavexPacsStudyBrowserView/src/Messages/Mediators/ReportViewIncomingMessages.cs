namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// Values follow declaration order: ReportURLAvailable is 0 and ReportVerisionVerified is 9.
    /// </summary>
    public enum ReportViewIncomingMessages
    {
        ReportURLAvailable,
        ReportTextChanged,
        RequestReport,
        UnRegisterMessages,
        OnImageReportOpen,
        OnPrintImageReport,
        PDFReportDataAvailable,
        ShowUnverifiedReportMessage,
        CancelReport,
        ReportVerisionVerified,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        HTMLTextArrived = ReportTextChanged,
        ReportViewClosed = ReportVerisionVerified + 1,
        StudySelectionArrived = ReportVerisionVerified + 2
    }
}
