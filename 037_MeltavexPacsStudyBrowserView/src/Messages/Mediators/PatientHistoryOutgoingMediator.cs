/*
 * Holds the single shared mediator for PatientHistoryOutgoingMessages. Callers reach it through
 * Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class PatientHistoryOutgoingMediator : Mediator<PatientHistoryOutgoingMessages>
    {
        private static readonly PatientHistoryOutgoingMediator _Instance = new PatientHistoryOutgoingMediator();
        public static PatientHistoryOutgoingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so no other instance exists; disables WatchMessages and sets this mediator's
        /// prefix.
        /// </summary>
        private PatientHistoryOutgoingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Patient History Outgoing Mediator";
        }
    }
}
