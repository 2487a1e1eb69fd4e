/*
 * Turns a toolbar button's string parameter into a SelectedStudiesSeriesOperation message and
 * routes it by creation context. The main study browser's context goes through the global
 * mediator. Every other context goes through the patient history mediator, addressed by the
 * context number given to the constructor.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// A button on the series list's toolbar. The series view of the same context fills in the
    /// selected series and sends the operation on.
    /// </summary>
    public class SeriesViewToolbarCommand : ICommand
    {
        private readonly int _context;

        public SeriesViewToolbarCommand(int context)
        {
            _context = context;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a string, null included, does nothing, even though
            // CanExecute always reports true.
            if (parameter is string)
            {
                var msg = new SelectedStudiesSeriesOperation {Operation = parameter as string};
                if (_context == CreationContext.StudyBrowser)
                {
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedSeries, msg);
                }
                else
                {
                    // The stored context is passed with the message, so the patient history
                    // mediator can address it to the registrations of that context.
                    PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.ProcessSelectedSeries, _context, msg);
                }
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
