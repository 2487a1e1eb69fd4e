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
        RetrieveExtendedPatientHistory,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        ClosePatientHistoryWindow = PatientHistoryDialogClosed,
        RelatedStudiesRequest = FindRelatedStudies,
        RequestSeriesForStudy = RetrieveSeriesInfo,
        ThumbnailsRequested = RetriveSeriesImages,
        SelectedPatientStudiesChanged = RetrieveExtendedPatientHistory + 1,
        TransferSettingsBetweenLightboxes = RetrieveExtendedPatientHistory + 2
    }
}
