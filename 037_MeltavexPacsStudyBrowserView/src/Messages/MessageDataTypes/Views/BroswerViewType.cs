/*
 * Names the browser's views and tabs. None comes first, so it is 0 and is also the type's default
 * value.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views
{
    public enum BroswerViewType
    {
        None,
        FilteredStudiesView,
        PatientHistoryView,
        SeriesInformationView,
        SeriesImageView,
        ReportView,
        HangingProtocolsView,
        WorklistTab,
        TeachingFilesTab,
        PreliminaryResultsTab,
        PreliminaryReportActivity,
        PreliminaryReport,
        DockingTabs,
        ViewerStatisticsTab,
    }
}
