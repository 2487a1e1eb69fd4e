/*
 * Sends `SplashOkOptionSelected` with its parameter on the internal mediator. It is always
 * executable.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SplashScreenCommands
{
    public class SplashScreenOkCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // The parameter is forwarded unchanged.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.SplashOkOptionSelected, parameter);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
