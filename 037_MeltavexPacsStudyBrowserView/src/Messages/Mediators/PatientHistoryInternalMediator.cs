/*
 * Holds the single shared ContextMediator for PatientHistoryInternalMessages. Callers use it only
 * through Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class PatientHistoryInternalMediator : ContextMediator<PatientHistoryInternalMessages>
    {
        private static readonly PatientHistoryInternalMediator _Instance = new PatientHistoryInternalMediator();
        public static PatientHistoryInternalMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private constructor keeps Instance unique; disables WatchMessages and sets the prefix
        /// for this mediator.
        /// </summary>
        private PatientHistoryInternalMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Patient History Internal Mediator";
        }
    }
}
