/*
 * Forwards a string menu identifier through the outgoing mediator, but only while a study is open.
 * Open-state changes arrive on the incoming mediator and set a flag. The command then forces a WPF
 * requery so bound controls update straight away.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class WorkSpaceCommand : ICommand
    {
        /// <summary>
        /// False until the first `OpenStudyStateChanged` message.
        /// </summary>
        private bool _studyOpen;

        public WorkSpaceCommand()
        {
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.OpenStudyStateChanged, OnWorkOpenStudyStateChanged);
        }

        private void OnWorkOpenStudyStateChanged(object obj)
        {
            // The payload must be a boxed bool, or unboxing throws.
            _studyOpen = (bool)obj;

            // Unlike commands that wait for WPF's next requery, this one forces a requery so the
            // enabled state of bound controls follows the new flag at once.
            CommandManager.InvalidateRequerySuggested();
        }

        public bool CanExecute(object parameter)
        {
            return _studyOpen;
        }

        public void Execute(object parameter)
        {
            if (parameter is string)
            {
                var menuButton = parameter as string;

                // Non-string parameters send nothing.
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.MenuCommandSelected, menuButton);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add {CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
