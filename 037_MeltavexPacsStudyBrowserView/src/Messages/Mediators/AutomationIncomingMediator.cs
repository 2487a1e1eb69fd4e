/*
 * Holds the single shared UIMediator for AutomationIncomingMessages. Subscribers and senders reach
 * it through Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class AutomationIncomingMediator : UIMediator<AutomationIncomingMessages>
    {
        private static readonly AutomationIncomingMediator _Instance = new AutomationIncomingMediator();
        public static AutomationIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only object of this type; the base class's settings are left
        /// at their defaults.
        /// </summary>
        private AutomationIncomingMediator()
        {
        }
    }
}
