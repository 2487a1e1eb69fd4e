/*
 * Sends `EnableDisabledDataSourceRequested` with a string parameter through the study browser's
 * outgoing mediator. The command is always executable.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class EnabledDisabledDataSourceCommand : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A non-string or null parameter is silently ignored and no message is sent.
            if (parameter is string)
            {
                var nodeId = parameter as string;

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.EnableDisabledDataSourceRequested, nodeId);
            }
        }

        /// <summary>
        /// This class never raises the event.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
