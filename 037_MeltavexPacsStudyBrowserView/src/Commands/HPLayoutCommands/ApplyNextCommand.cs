/*
 * Sends the `HpMammoApplyNextRequested` request out through the study browser's outgoing mediator.
 * Whether the command is enabled comes from a boolean pushed in through the hanging protocol
 * view's incoming mediator. The constructor subscribes, and the command counts as enabled until
 * the first message arrives.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands
{
    public class ApplyNextCommand : ICommand
    {
        /// <summary>
        /// Holds the last value pushed with `HpMammoApplyNextEnabledChanged`. It is true from
        /// construction until the first such message.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// Registration needs `HangingProtocolViewIncomingMediator.Instance` cast to
        /// `Mediator&lt;HangingProtocolViewIncomingMessages&gt;`. If the instance is of another
        /// type, the cast throws here.
        /// </summary>
        public ApplyNextCommand()
        {
            ((Mediator<HangingProtocolViewIncomingMessages>) HangingProtocolViewIncomingMediator.Instance).Register(HangingProtocolViewIncomingMessages.HpMammoApplyNextEnabledChanged ,OnEnabledChanged);
            _enabled = true;
        }

        public void OnEnabledChanged(object obj)
        {
            // The payload is unboxed as bool, so a null or non-bool payload throws
            // `InvalidCastException` or `NullReferenceException`. Nothing raises
            // `CanExecuteChanged` here; bound controls see the new value only when WPF next
            // requeries.
            _enabled = (bool) obj;
        }

        public void Execute(object parameter)
        {
            // The command parameter is passed on unchanged as the message payload.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpMammoApplyNextRequested, parameter);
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
    }
}
