/*
 * Holds the single shared mediator for FileExplorerOutgoingMessages. Senders and subscribers all
 * use Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class FileExplorerOutgoingMediator : Mediator<FileExplorerOutgoingMessages>
    {
        private static readonly FileExplorerOutgoingMediator _Instance = new FileExplorerOutgoingMediator();
        public static FileExplorerOutgoingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only object; sets the base class's WatchMessages flag off
        /// and gives it a message prefix.
        /// </summary>
        private FileExplorerOutgoingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "File Explorer Outgoing Mediator";
        }
    }
}
