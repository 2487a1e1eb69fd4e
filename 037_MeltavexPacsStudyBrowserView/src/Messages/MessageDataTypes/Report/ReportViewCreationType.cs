namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report
{
    /// <summary>
    /// Where the ReportView is being Created.  For which purpose this view is being used.
    /// </summary>
    public enum ReportViewCreationType
    {
        /// <summary>
        /// StudyBrowser is 0 and so the default creation type.
        /// </summary>
        StudyBrowser,
        PatientHistoryDialogView,
        ReportDialogView
    }
}
