namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// Members have no explicit values, so they run from 0 (ReceivedStringFilterList) to 59
    /// (ReportVersionVerified). Add new members at the end so existing numbers keep their meaning.
    /// </summary>
    public enum StudyBrowserIncomingMessages
    {
        ReceivedStringFilterList,
        ReceivedCheckedOptionFilters,
        AddedToCheckedOptionFilters,
        FilterPreferencesLoaded,
        StudyPropertyUpdated,
        StudyBrowserPreferencesLoaded,
        ApplicationExiting,
        NewQueryResultsReceived,
        UpdatedQueryResultsReceived,
        StudyBrowserMenuItemsLoaded,
        ValidationResultsReceived,
        DataSourceLoginRequested,
        StatusProgressUpdate,
        RelatedStudiesAvailable,
        SeriesDataAvailable,
        PreliminaryReportResultsReceived,
        BrowserToolbarItemsUpdated,
        ToolbarAppearanceChanged,
        ReportURLChanged,
        ReportTextChanged,
        StatusBarUpdated,
        DataSourcesChanged,
        DataSourceStatusChanged,
        AnatomicLocationDataLoaded,
        DataSourceNameUpdated,
        OpenStudyStateChanged,
        NewThumbnailAvailable,
        ClearFilteredStudies,
        StudiesOpened,
        StudyClosed,
        NextWorkItemRequested,
        CacheStateChanged,
        UpdateFiltersForDICOMSource,
        StatusProgressUpdateRequiresUserResponse,
        ShowStudyBrowserRequested,
        AuthenticationComplete,
        StudyAddedToWorklist,
        PreliminaryResultSettingsLoaded,
        CustomHeadersForSingleFilterUpdated,
        CustomHeadersForActiveFilterSetUpdated,
        ResetFilters,
        AllowAutoSearchChanged,
        SeriesThumbnailsClear,
        SelectStudy,
        RetrievingThumbnail,
        WarningReceived,
        ThumbnailRetrievalFailed,
        ViewerStatisticsQueryResultsReceived,
        RequestFilterDataForAuthenticatedDataSource,
        AllowExtendedQueryDataSourceUpdated,
        ExtendedPatientHistoryQueryResultsAvailable,
        RelatedStudiesRetrieverError,
        SeriesRetrieverError,
        ExtendedPatientHistoryRetrieverError,
        StudyBrowserShown,
        StudyQueryCompletedWithNoResults,
        /// <summary>
        /// These mirror report view incoming messages but sit at other positions. CancelReport is
        /// 58 here and 8 there, so an integer cast between the two types picks a different message.
        /// </summary>
        PDFReportDataAvailable,
        ShowUnverifiedReportMessage,
        CancelReport,
        ReportVersionVerified
    }
}
