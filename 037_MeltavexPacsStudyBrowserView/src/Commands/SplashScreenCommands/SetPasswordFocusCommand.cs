/*
 * A login-screen command that focuses the UIElement passed as its parameter. It requests both
 * logical focus and keyboard focus. CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so WPF re-asks CanExecute by itself.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Meltavex.Pacs.StudyBrowserView.Commands.SplashScreenCommands
{
    /// <summary>
    /// Moves the keyboard focus to the login field given as the parameter.
    /// </summary>
    public class SetPasswordFocusCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // A null or non-UIElement parameter disables the command.
            return parameter is UIElement;
        }

        public void Execute(object parameter)
        {
            var element = parameter as UIElement;
            if (element != null)
            {
                element.Focus();
                Keyboard.Focus(element);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
