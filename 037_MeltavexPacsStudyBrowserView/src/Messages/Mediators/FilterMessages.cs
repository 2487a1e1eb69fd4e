/*
 * Message keys for the filter tabs, covering queries, auto-load, tab creation and removal, saved
 * filters, sizing and data sources. The first 27 members take implicit values counted from zero,
 * and the names after them either alias those values or continue past them.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum FilterMessages
    {
        QueryStudies,
        AutoQueryStudiesEventTriggered,
        FilteredStudiesCountChanged,
        AutoLoadResultsChanged,
        ComboCheckStateChanged,
        QueryPendingStatusChanged,
        AutoLoadTimerEventOccurred,
        SelectedTabChanging,
        CachedResultsAvailable,
        NewSearchTabViewCreated,
        NewAssignedWorklistTabViewCreated,
        NewTeachingFilesTabViewCreated,
        NewCustomQueryTabViewCreated,
        AddCustomQueryFilter,
        DeleteCustomQueryFilter,
        WorklistTabDeleted,
        FilterHeightChanged,
        FilterTabSizeLoaded,
        FilterTabNameChanged,
        ResetFilters,
        NewPreliminaryReportsTabViewCreated,
        QueryingStudies,
        SavedFiltersRemoved,
        SavedFilterAdded,
        DataSourceListChanged,
        ActiveFilterDataSourceListChanged,
        WorklistTabClosed,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        AddSavedFilter = SavedFilterAdded,
        DeleteSavedFilters = SavedFiltersRemoved,
        /// <summary>
        /// These values are counted from the last implicit member, so new names never collide with
        /// it. Inserting a member above WorklistTabClosed shifts all of them. Aliases such as
        /// AddSavedFilter have the same underlying value as their target, so at run time the two
        /// names cannot be told apart in a switch, a comparison or a dictionary key, and ToString
        /// may return either one.
        /// </summary>
        Apply = WorklistTabClosed + 1,
        ApplyFilters = WorklistTabClosed + 2,
        FilterWasUserInitiated = WorklistTabClosed + 3,
        Refresh = WorklistTabClosed + 4,
        UpdateStudies = WorklistTabClosed + 5,
        UpdateStudyFlags = WorklistTabClosed + 6,
        Updated = WorklistTabClosed + 7
    }
}
