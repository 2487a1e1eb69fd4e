/*
 * Asks for a patient history window for one study, with shared and per-window preferences, a
 * context string, and whether the window is modal.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow
{
    public class LoadPatientHistoryMessage
    {
        public PatientHistoryWindowSharedPreferences SharedPrefs { get; set; }
        public PatientHistoryWindowInstancePreferences InstancePrefs { get; set; }
        public string Context;
        public BrowserStudyModel Study;
        public bool Modal;
    }
}
