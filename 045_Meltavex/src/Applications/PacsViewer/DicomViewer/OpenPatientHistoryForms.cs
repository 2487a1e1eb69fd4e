using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// The keys ("group:id", with ":MODAL" for modal windows) of the patient-history windows that
    /// are open. A key is added when a window is asked for and dropped when that window reports
    /// its close with the same key.
    /// </summary>
    internal static class OpenPatientHistoryForms
    {
        private static readonly HashSet<string> _keys = new HashSet<string>();

        static OpenPatientHistoryForms()
        {
            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.ClosePatientHistoryWindow, OnClosePatientHistoryWindow);
        }

        public static bool PatientHistoryFormIsOpen(string patientKey)
        {
            lock (_keys)
                return _keys.Contains(patientKey);
        }

        public static void AddKeyForNewPatientHistoryForm(string patientKey)
        {
            lock (_keys)
                _keys.Add(patientKey);
        }

        private static void OnClosePatientHistoryWindow(object o)
        {
            var message = o as ClosePatientHistoryMessage;
            if (message != null && message.PatientKey != null)
            {
                lock (_keys)
                    _keys.Remove(message.PatientKey);
            }
        }
    }
}
