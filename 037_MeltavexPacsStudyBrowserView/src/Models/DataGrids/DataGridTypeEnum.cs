/*
 * Identifies the data grid kinds, with None fixed at 0 and FileExplorerStudiesGrid at 5.
 */
namespace Meltavex.Pacs.StudyBrowserView.Models.DataGrids 
{
    public enum DataGridTypeEnum
    {
        None = 0,
        FilteredStudiesGrid,
        StudyBrowserRelatedStudiesGrid,
        PatientHistoryDialogRelatedStudiesGrid,
        SeriesView,
        FileExplorerStudiesGrid,
    }
}
