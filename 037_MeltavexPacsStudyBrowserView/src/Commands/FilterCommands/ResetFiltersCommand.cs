/*
 * Broadcasts ResetFilters on the shared FilterMediator with a null payload and ignores the command
 * parameter, so the registered colleagues decide what a reset changes; CanExecute always returns
 * true.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands
{
    public class ResetFiltersCommand : ICommand
    {

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            FilterMediator.Instance.NotifyColleagues(Messages.Mediators.FilterMessages.ResetFilters, null);
        }

        #endregion
    }
}
