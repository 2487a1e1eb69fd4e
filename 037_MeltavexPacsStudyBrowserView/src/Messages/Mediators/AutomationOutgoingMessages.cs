/*
 * A single message key, raised once a patient history dialog exists.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum AutomationOutgoingMessages
    {
        PatientHistoryDialogCreated
    }
}
