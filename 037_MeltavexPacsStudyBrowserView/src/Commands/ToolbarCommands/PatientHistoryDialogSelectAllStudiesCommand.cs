/*
 * A select-all command for the related studies list of a patient history dialog. Execute sends
 * StudyBrowser_SelectAll with the dialog-grid context through the patient history mediator, tagged
 * with the context number given at construction.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// Selects every row of one patient history dialog's list, addressed by its context.
    /// </summary>
    public class PatientHistoryDialogSelectAllStudiesCommand : ICommand
    {
        /// <summary>
        /// Fixed at construction. It names the dialog whose list this command selects.
        /// </summary>
        private readonly int _context;

        public PatientHistoryDialogSelectAllStudiesCommand(int context)
        {
            _context = context;
        }

        public bool CanExecute(object parameter)
        {
            // The command is always enabled, and the parameter is not used.
            return true;
        }

        public void Execute(object parameter)
        {
            var msg = new SelectedStudiesOperation {Operation = "StudyBrowser_SelectAll", ViewContext = DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid};

            // Sending _context with the message addresses it to this command's dialog. The study
            // browser window's version uses the internal mediator and sends no context.
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.ProcessSelectedStudies, _context, msg);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
