/*
 * Lists six filter tab kinds, numbered implicitly from SearchTab as 0 to FileExplorer as 5.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public enum FilterTabType
    {
        SearchTab,
        AssignedWorklistTab,
        TeachingFilesTab,
        CustomTab,
        PreliminaryResultsTab,
        FileExplorer
    }
}
