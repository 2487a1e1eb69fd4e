namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// The toolbar command of a patient history dialog, which always has its own context.
    /// </summary>
    public class PatientHistoryDialogViewToolbarCommand : PatientHistoryViewToolbarCommand
    {
        public PatientHistoryDialogViewToolbarCommand(int context) : base(context)
        {
        }
    }
}
