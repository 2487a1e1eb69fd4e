/*
 * Sends `SavePreliminaryReportRequested` with its parameter on the internal mediator. It is
 * enabled only when a report flag is set and the view model has a current study.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions;

namespace Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands
{
    public class SavePreliminaryReportEntryCommand : ICommand
    {
        private readonly PreliminaryImpressionViewModel _prelimReportViewModel;
        /// <summary>
        /// A public flag that other code sets; it defaults to false.
        /// </summary>
        public bool ReportHasValue;

        public SavePreliminaryReportEntryCommand(PreliminaryImpressionViewModel prelimReportViewModel)
        {
            _prelimReportViewModel = prelimReportViewModel;
        }

        public void Execute(object parameter)
        {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.SavePreliminaryReportRequested,
                                                       parameter);
        }

        public bool CanExecute(object parameter)
        {
            // The view model is read on every query, so clearing `CurrentStudy` disables saving at
            // the next requery even if `ReportHasValue` is still true.
            var studyHasValue = _prelimReportViewModel.CurrentStudy != null;
            return ReportHasValue && studyHasValue;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
