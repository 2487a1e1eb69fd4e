/*
 * Sends `CancelPreliminaryReportRequested` with its parameter on the internal mediator. It is
 * always executable.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands
{
    public class CancelPreliminaryReportEntryCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // The parameter is passed through unchanged as the payload.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.CancelPreliminaryReportRequested, parameter);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
