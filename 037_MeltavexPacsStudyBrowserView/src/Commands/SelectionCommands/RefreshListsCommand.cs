/*
 * Refreshes the lists and then re-queries studies through the filter mediator. It is always
 * executable and ignores its parameter.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands
{
    public class RefreshListsCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The refresh is sent before the query, the same order used after processing a
            // worklist selection.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.RefreshLists, null);

            FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryStudies, null);
        }

        public event EventHandler CanExecuteChanged;
        #endregion
    }
}
