/*
 * Six message keys by which data, filter options, errors and preferences reach the file explorer.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum FileExplorerIncomingMessages
    {
        StudyDataAvailable,
        SeriesDataAvailable,
        ReceivedStringFilterList,
        ReceivedCheckedOptionFilters,
        ErrorExceptionReceived,
        LoadFileExplorerPreferences
    }
}
