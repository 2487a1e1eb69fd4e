/*
 * Sends `PreliminaryReportReviewed` on the internal mediator. It is enabled only when comments are
 * flagged present and the view model has a selected result. The view model is supplied at
 * construction and read on each `CanExecute`.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions;

namespace Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands
{
    public class PreliminaryReportReviewActionCommand : ICommand
    {
        /// <summary>
        /// Must be non-null, because `CanExecute` dereferences it.
        /// </summary>
        private readonly PreliminaryImpressionViewModel _prelimReportModel;
        /// <summary>
        /// A public flag that other code sets; it defaults to false.
        /// </summary>
        public bool CommentsHaveValue;

        public PreliminaryReportReviewActionCommand(PreliminaryImpressionViewModel prelimReportModel)
        {
            _prelimReportModel = prelimReportModel;
        }

        public void Execute(object parameter)
        {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.PreliminaryReportReviewed,
                                                       parameter);
        }

        public bool CanExecute(object parameter)
        {
            // Both checks are needed. For example, with comments but a `SelectedResult` of null or
            // "", the result is false.
            return CommentsHaveValue && !string.IsNullOrEmpty(_prelimReportModel.SelectedResult);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
