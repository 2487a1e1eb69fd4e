/*
 * Holds two commands for the hanging protocol layout: one for creating a layout and one for
 * duplicating one. Each follows the same pattern. The constructor registers an enable callback on
 * the hanging protocol view mediator, the flag starts true, and `Execute` sends its own request
 * message with the command parameter through the study browser's outgoing mediator. The two flags
 * are separate, so create can be enabled while duplicate is disabled.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands
{
    public class CreateLayoutCommand : ICommand
    {
        /// <summary>
        /// Set only by `HpSeriesStudyCreateHpLayoutEnabledChanged`.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// The cast to `Mediator&lt;HangingProtocolViewIncomingMessages&gt;` is needed to reach
        /// `Register` and throws if the singleton is of another type.
        /// </summary>
        public CreateLayoutCommand()
        {
            ((Mediator<HangingProtocolViewIncomingMessages>) HangingProtocolViewIncomingMediator.Instance).Register(HangingProtocolViewIncomingMessages.HpSeriesStudyCreateHpLayoutEnabledChanged, OnEnabledChanged);
            _enabled = true;
        }

        public void OnEnabledChanged(object obj)
        {
            // A non-bool or null payload throws when unboxed.
            _enabled = (bool)obj;
        }

        public bool CanExecute(object parameter)
        {
            return _enabled;
        }

        public void Execute(object parameter)
        {
            // The parameter goes out unchanged as the payload of `HpSeriesStudyCreateRequested`.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpSeriesStudyCreateRequested , parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    /// <summary>
    /// Same shape as the create command, but it listens for
    /// `HpSeriesStudyDuplicateHpLayoutEnabledChanged` and sends `HpSeriesStudyDuplicateRequested`.
    /// </summary>
    public class DuplicateLayoutCommand : ICommand
    {
        private bool _enabled;

        public DuplicateLayoutCommand()
        {
            ((Mediator<HangingProtocolViewIncomingMessages>) HangingProtocolViewIncomingMediator.Instance).Register(HangingProtocolViewIncomingMessages.HpSeriesStudyDuplicateHpLayoutEnabledChanged, OnEnabledChanged);
            _enabled = true;
        }

        public void OnEnabledChanged(object obj)
        {
            // This relies on WPF requerying later, because no `CanExecuteChanged` is raised when
            // the flag flips.
            _enabled = (bool) obj;
        }

        public bool CanExecute(object parameter)
        {
            return _enabled;
        }

        public void Execute(object parameter)
        {
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpSeriesStudyDuplicateRequested , parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
