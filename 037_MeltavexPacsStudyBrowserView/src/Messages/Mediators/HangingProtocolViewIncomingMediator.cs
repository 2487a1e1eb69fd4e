/*
 * Holds the single shared UIMediator for HangingProtocolViewIncomingMessages, reached through
 * Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class HangingProtocolViewIncomingMediator : UIMediator<HangingProtocolViewIncomingMessages>
    {
        private static readonly HangingProtocolViewIncomingMediator _Instance = new HangingProtocolViewIncomingMediator();
        public static HangingProtocolViewIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so no second instance can be made; disables WatchMessages and sets the prefix
        /// passed to the base class.
        /// </summary>
        private HangingProtocolViewIncomingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Hanging Protocol Incoming Mediator";
        }
    }
}
