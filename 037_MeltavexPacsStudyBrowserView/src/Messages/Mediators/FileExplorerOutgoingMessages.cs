/*
 * Eleven message keys the file explorer sends out: study, series and data set queries, open and
 * save actions, and grid layout changes.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum FileExplorerOutgoingMessages
    {
        QueryStudies, 
        QueryStudySeries, 
        QueryDataSetsForSeries, 
        QueryForServerFilterData, 
        QueryDataSetsForFiles, 
        OnOpenInDicomEditor, 
        OnOpenInDicomViewer, 
        OnSaveToDisk,
        GridColumnOrderUpdated,
        GridSortOrderChanged,
        MaxStudiesUpdated
    }
}
