/*
 * Identifies a patient history window by patient key and accession, for closing it.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow
{
    public class ClosePatientHistoryMessage
    {
        public string PatientKey;
        public string Accession;
    }
}
