/*
 * Two patient history messages: one sets visibility for a study identified by UID and patient
 * group, the other carries shared and per-window preferences to save.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Views;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow
{
    public class PatientHistoryVisibilityMessage
    {
        public UniqueStudyIdentifier StudyIdentifier;
        public bool Visible;
    }

    public class SavePatientHistorySettingsMessage
    {
        public PatientHistoryWindowSharedPreferences SharedPrefs { get; set; }
        public PatientHistoryWindowInstancePreferences InstancePrefs { get; set; }
    }
}
