/*
 * Sends the command parameter as HpMammoManageWorkflowRequested on the outgoing study browser
 * mediator. The constructor subscribes OnEnabledChanged to the matching enabled-changed message
 * from the hanging protocol view, and _enabled starts true until that message arrives. WPF reads
 * the flag through CanExecute on each RequerySuggested.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands
{
    public class ManageWorkflowCommand : ICommand
    {
        private bool _enabled;

        public ManageWorkflowCommand()
        {
            HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.HpMammoManageWorkflowEnabledChanged,
                OnEnabledChanged);
            _enabled = true;
        }

        public void OnEnabledChanged(object obj)
        {
            // Unboxes the payload directly, so null or anything other than a bool throws.
            _enabled = (bool)obj;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpMammoManageWorkflowRequested, parameter);
        }

        public bool CanExecute(object parameter)
        {
            return _enabled;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion
    }
}
