namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// Implicit values run from 0 (FilteredStudySelected) to 56 (DataSourcesComboBoxClosed). New
    /// members belong at the end so cast or stored numbers keep their meaning.
    /// </summary>
    public enum StudyBrowserOutgoingMessages
    {
        FilteredStudySelected,
        PatientHistoryStudySelected,
        MenuCommandSelected,
        StudiesOperationMenuCommandSelected,
        StudiesSeriesOperationMenuCommandSelected,
        StudyBrowserViewPreferencesUpdated,
        WorklistVisibilityChanged,
        TeachingFilesVisibilityChanged,
        PreliminaryResultsVisbilityChanged,
        VisibleFiltersChanged,
        FilterValueChanged,
        StudiesListRefreshRequested,
        SelectedTabChanged,
        CredentialDataReady,
        NewAdvancedWorklistCreated,
        CustomTabsUpdated,
        FilterValuesUpdated,
        FilterWidthChanged,
        GridColumnOrderUpdated,
        MaxStudiesUpdated,
        SelectedDataSourcesChanged,
        DataSourceLinkClicked,
        TimeSpanRequested,
        CustomAssignedToRequested,
        NewReportURLNeeded,
        EditSavedFiltersRequested,
        HpSeriesStudyEditRequested,
        HpSeriesStudyDuplicateRequested,
        HpSeriesStudyRemoveRequested,
        HpSeriesStudyCreateRequested,
        HpSeriesStudyDragDrop,
        HpSeriesStudyItemClicked,
        SeriesThumbnailsRequested,
        AutoSearchUpdated,
        ThumbnailsDragDrop,
        UserResponseReceived,
        PreliminaryResultSaved,
        WorklistRemoved,
        GridSortOrderChanged,
        PreliminaryImpressionPrintRequested,
        ActiveFilterSetChanged,
        SelectedSavedFilterChanged,
        RetrieveClassicIcon,
        ShowDockingTabsChanged,
        OpenFirstStudyInCDMode,
        FilteredStudyChanged,
        ViewerStatisticsRefreshRequested,
        EnableDisabledDataSourceRequested,
        HpMammoItemClicked,
        HpMammoManageWorkflowRequested,
        HpMammoApplyPreviousRequested,
        HpMammoApplyNextRequested,
        HpMammoDragDrop,
        HpSeriesStudyDetermimeSelectedItem,
        HpMammoDetermineSelectedItem,
        /// <summary>
        /// This is 55 here but 15 in PatientHistoryInternalMessages, so relaying it by integer cast
        /// would select a different message.
        /// </summary>
        RetrieveExtendedPatientHistory,
        DataSourcesComboBoxClosed
    }
}
