/*
 * Holds the single shared UIContextMediator for PatientHistoryIncomingMessages. Callers reach it
 * only through Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class PatientHistoryIncomingMediator : UIContextMediator<PatientHistoryIncomingMessages>
    {
        private static readonly PatientHistoryIncomingMediator _Instance = new PatientHistoryIncomingMediator();
        public static PatientHistoryIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only object; disables WatchMessages and names this mediator
        /// in the prefix.
        /// </summary>
        private PatientHistoryIncomingMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Patient History Incoming Mediator";
        }
    }
}
