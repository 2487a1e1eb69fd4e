namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{

    /// <summary>
    /// These are separate values from the internal enum's same-named members. FindRelatedStudies is
    /// 0 here but 16 there.
    /// </summary>
    public enum PatientHistoryOutgoingMessages
    {
        FindRelatedStudies,
        RequestReportURL,
        RetrieveSeriesInfo,
        RetriveSeriesImages,
        PatientHistoryViewPreferencesUpdated,
        UpdatePatientHistoryDialogSettings,
        PatientHistoryDialogClosed,
        RetrieveExtendedPatientHistory
    }
}
