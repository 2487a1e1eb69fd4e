/*
 * Holds the single shared mediator for InternalMessages. Callers use Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class InternalMediator: Mediator<InternalMessages>
    {
        private static readonly InternalMediator _Instance = new InternalMediator();
        public static InternalMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private constructor keeps Instance unique; turns WatchMessages off and sets the message
        /// prefix.
        /// </summary>
        private InternalMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Browser Internal Mediator";
        }
    }
}
