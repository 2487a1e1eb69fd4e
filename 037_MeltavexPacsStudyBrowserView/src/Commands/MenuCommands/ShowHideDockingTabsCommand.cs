/*
 * Toggles the docking tabs by sending `ShowHideDockingTabs` with no payload on the internal
 * mediator. It is always executable and ignores its parameter.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class ShowHideDockingTabsCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is not forwarded; the payload is always null.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.ShowHideDockingTabs, null);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
