using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class AutomationOutgoingMediator : Mediator<AutomationOutgoingMessages>
    {
        // Singleton instance
        private static readonly AutomationOutgoingMediator _Instance = new AutomationOutgoingMediator();
        /// <summary>
        /// The static initializer builds the only instance; the private constructor stops any other
        /// from being made.
        /// </summary>
        public static AutomationOutgoingMediator Instance { get { return _Instance; } }

        #region Constructor(s)

        /// <summary>
        /// Constructors should never be called.  Only defined so we can alter accessibility
        /// </summary>
        private AutomationOutgoingMediator()
        {
            // Base Mediator settings, fixed once for the singleton.
            WatchMessages = false;
            MessagePrefix = "Automation Outgoing Mediator";
        }

        #endregion
    }
}
