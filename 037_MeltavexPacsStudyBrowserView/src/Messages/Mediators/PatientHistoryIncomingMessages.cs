namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// Messages the patient history view receives: related studies, reports, thumbnails, series
    /// data and retrieval errors.
    /// </summary>
    public enum PatientHistoryIncomingMessages
    {
        PatientHistoryRequested,
        RelatedStudiesAvailable,
        ReportURLAvailable,
        SeriesDataAvailable,
        SeriesThumbnailsClear,
        RetrievingThumbnail,
        NewThumbnailAvailable,
        ThumbnailRetrievalFailed,
        ReportTextChanged,
        FormVisibilityChanged,
        ExtendedPatientHistoryQueryResultsAvailable,
        SeriesRetrieverError,
        RelatedStudiesRetrieverError,
        ExtendedPatientHistoryRetrieverError,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        LoadPatientHistory = PatientHistoryRequested,
        SetVisible = FormVisibilityChanged,
        LoadStudyHistory_New = ExtendedPatientHistoryRetrieverError + 1
    }
}
