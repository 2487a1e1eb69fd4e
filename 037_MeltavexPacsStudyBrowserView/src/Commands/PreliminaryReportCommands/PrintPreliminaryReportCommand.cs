/*
 * Builds the printable text of a preliminary impression from the view model's current study and
 * report. It then sends that text as the payload of `PreliminaryImpressionPrintRequested` through
 * the outgoing mediator. The text is rebuilt on each execution. `CanExecute` requires both a
 * report flag and a current study.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands
{
    public class PrintPreliminaryReportCommand : ICommand
    {
        private readonly PreliminaryImpressionViewModel _prelimReportViewModel;
        /// <summary>
        /// A CR+LF pair used both inside the header and as the separator before the report and
        /// comments.
        /// </summary>
        private const string Newline = "\r\n";

        /// <summary>
        /// A public flag set from outside; it defaults to false.
        /// </summary>
        public bool ReportHasValue;

        public PrintPreliminaryReportCommand(PreliminaryImpressionViewModel prelimReportViewModel)
        {
            _prelimReportViewModel = prelimReportViewModel;
        }

        /// <summary>
        /// `Strings.PreliminaryImpressionHeader` receives its arguments in positional order:
        /// newline, first name, last name, newline, study date, newline, modality, newline,
        /// description, then a double newline. The report text is appended after the formatted
        /// header. Review comments are added only when non-empty, after a blank line. For example,
        /// comments of "ok" add "\r\n\r\nok", and empty comments add nothing.
        /// </summary>
        private string ReportText
        {
            get
            {
                var text = string.Format(Strings.PreliminaryImpressionHeader,
                                         Newline,
                                         _prelimReportViewModel.CurrentStudy.FirstName,
                                         _prelimReportViewModel.CurrentStudy.LastName,
                                         Newline,
                                         _prelimReportViewModel.CurrentStudy.StudyDate,
                                         Newline,
                                         _prelimReportViewModel.CurrentStudy.Modality,
                                         Newline,
                                         _prelimReportViewModel.CurrentStudy.StudyDescription,
                                         Newline + Newline)
                           + _prelimReportViewModel.PreliminaryReportText +
                           (!string.IsNullOrEmpty(_prelimReportViewModel.ReviewComments)
                                ? Newline + Newline + _prelimReportViewModel.ReviewComments
                                : string.Empty);

                return text;
            }
        }

        public void Execute(object parameter)
        {

            // `ReportText` is evaluated here, so it reflects the view model at the moment of
            // execution.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.PreliminaryImpressionPrintRequested, ReportText);
        }

        public bool CanExecute(object parameter)
        {
            // The study check guards `ReportText`, which dereferences `CurrentStudy`.
            return ReportHasValue && _prelimReportViewModel.CurrentStudy != null;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
