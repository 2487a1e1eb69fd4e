/*
 * Holds the single shared mediator for StudyBrowserOutgoingMessages. Callers reach it only through
 * Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class StudyBrowserOutgoingMediator : Mediator<StudyBrowserOutgoingMessages>
    {
        private static readonly StudyBrowserOutgoingMediator _Instance = new StudyBrowserOutgoingMediator();
        public static StudyBrowserOutgoingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only object; turns WatchMessages off and sets this
        /// mediator's prefix.
        /// </summary>
        private StudyBrowserOutgoingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Browser Outgoing Mediator";
        }
    }
}
