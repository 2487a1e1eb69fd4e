/*
 * A single internal message key used inside the file explorer.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum FileExplorerInternalMessages
    {
        ObjectDataRecieved
    }
}
