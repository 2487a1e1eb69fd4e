/*
 * Thirty-six message keys passed between parts of the study browser itself. They cover study and
 * series selection and processing, double clicks, splash and login responses, the preliminary
 * report workflow, hanging protocol drag and drop and activation, thumbnails, grid headers,
 * docking tabs and viewer statistics. All take implicit values counted from zero, so their order
 * fixes their numbers.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum InternalMessages
    {
        ActiveStudiesViewChanged,
        ProcessSelectedStudies,
        ProcessSelectedSeries,
        FilteredStudiesDoubleClicked,
        PatientHistoryDoubleClicked,
        ViewMenuItemClicked,
        VisibilityChanged,
        SplashCancelOptionSelected,
        SplashOkOptionSelected,
        LoginInitiated,
        AddPreliminaryReportRequested,
        SavePreliminaryReportRequested,
        CancelPreliminaryReportRequested,
        PreliminaryReportReviewed, 
        PreliminaryReportReviewCanceled,
        PreliminaryResultAdded,
        SeriesSelected,
        HpSeriesStudyDragDrop,
        NextWorkItemRequested,
        SeriesImageViewSelected,
        OpenImagesSelected,
        ThumbnailsDragDropInternal,
        UserResponseRecieved,
        WaitingUserResponse,
        FilteredStudiesCleared,
        GridCustomHeadersChanged,
        RefreshLists,
        ShowHideDockingTabs,
        PreliminaryImpressionsControlMadeVisible,
        ViewerStatisticsUpdateRequest,
        HpMammoStudyDragDrop,
        HpSeriesStudyActivated,
        HpMammoStudyActivated,
        FilterStudySelectedInternal,
        StudiesOpenedStatusChanged,
        StudySelectionChanged
    }
}
