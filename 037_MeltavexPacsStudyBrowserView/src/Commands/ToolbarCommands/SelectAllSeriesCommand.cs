using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// Selects every series of a patient history series list, addressed by its context. It can run
    /// once the list has selected a series, which it does as soon as series arrive.
    /// </summary>
    public class SelectAllSeriesCommand : ICommand
    {
        private readonly int _context;
        private bool _seriesAvailable;

        public SelectAllSeriesCommand(int context)
        {
            _context = context;
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.SeriesSelected, context, o => { _seriesAvailable = o != null; });
        }

        public bool CanExecute(object parameter)
        {
            return _seriesAvailable;
        }

        public void Execute(object parameter)
        {
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.SelectAll, _context, null);
        }

        public void UnRegisterMessages(int context)
        {
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.SeriesSelected, context);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
