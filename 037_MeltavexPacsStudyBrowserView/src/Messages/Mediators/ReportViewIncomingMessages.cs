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
        ReportVerisionVerified
    }
}
