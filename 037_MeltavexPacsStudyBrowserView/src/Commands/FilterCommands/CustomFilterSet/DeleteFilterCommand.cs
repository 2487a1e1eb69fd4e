/*
 * Broadcasts DeleteCustomQueryFilter on the shared FilterMediator, passing the command parameter
 * unchanged to the colleagues registered for that message. The command holds no state, and
 * CanExecute always returns true.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.CustomFilterSet
{
    public class DeleteFilterCommand : ICommand
    {

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            FilterMediator.Instance.NotifyColleagues(Messages.Mediators.FilterMessages.DeleteCustomQueryFilter, parameter);
        }

        #endregion
    }
}
