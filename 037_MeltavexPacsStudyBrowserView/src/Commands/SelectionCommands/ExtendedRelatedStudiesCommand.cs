/*
 * Delegates both the enable check and the action to the parameter itself when it implements
 * `IExtendedRelatedStudiesRequester`.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands
{
    public class ExtendedRelatedStudiesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            var requester = parameter as IExtendedRelatedStudiesRequester;
            // A null parameter or one of another type disables the command, and the requester is
            // never asked.
            return requester != null && requester.CanExecute();
        }

        public void Execute(object parameter)
        {
            var requester = parameter as IExtendedRelatedStudiesRequester;
            // The same type test is repeated because `Execute` can be called without a prior
            // `CanExecute`.
            if (requester != null)
                requester.SendRelatedStudyDataRequest();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
