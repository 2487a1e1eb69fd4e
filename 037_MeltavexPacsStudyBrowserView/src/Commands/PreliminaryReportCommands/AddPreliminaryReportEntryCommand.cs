/*
 * Sends `AddPreliminaryReportRequested` with its parameter on the internal mediator. It is enabled
 * by a public flag that other code sets.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands
{
    public class AddPreliminaryReportEntryCommand : ICommand
    {
        /// <summary>
        /// Defaults to false, so the command stays disabled until some owner sets this field.
        /// </summary>
        public bool StudySelected;

        public void Execute(object parameter)
        {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.AddPreliminaryReportRequested, parameter);
        }

        public bool CanExecute(object parameter)
        {
            // Changing the field raises nothing, so controls pick it up on WPF's next requery.
            return StudySelected;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
