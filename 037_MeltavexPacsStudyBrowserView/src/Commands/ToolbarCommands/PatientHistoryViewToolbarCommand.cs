using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.ViewModels;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// A button on a patient history (related studies) toolbar. The study browser window's list
    /// is reached through the internal mediator; a patient history dialog through the patient
    /// history mediator under its own context.
    /// </summary>
    public class PatientHistoryViewToolbarCommand : SelectedStudiesCommand
    {
        private readonly int _context;

        public PatientHistoryViewToolbarCommand(int context)
        {
            _context = context;
        }

        public override void Execute(object parameter)
        {
            if (parameter is string)
            {
                if (_context == StudyBrowserTypes.StudyBrowsers.StudyBrowserViewWindow)
                {
                    var msg = new SelectedStudiesOperation {Operation = parameter as string, ViewContext = DataGridTypeEnum.StudyBrowserRelatedStudiesGrid};
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);
                }
                else
                {
                    var msg = new SelectedStudiesOperation {Operation = parameter as string, ViewContext = DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid};
                    PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.ProcessSelectedStudies, _context, msg);
                }
            }
        }
    }
}
