/*
 * Requests editing of the current hanging protocol layout by sending the command parameter on the
 * outgoing study browser mediator. Each instance registers OnEnabledChanged for the incoming
 * edit-layout-enabled message in its constructor and starts enabled until a message says
 * otherwise. CanExecute reports that flag, refreshed through CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands
{
    public class EditLayoutCommand : ICommand
    {
        private bool _enabled;

        public EditLayoutCommand()
        {
            HangingProtocolViewIncomingMediator.Instance.Register(HangingProtocolViewIncomingMessages.HpSeriesStudyEditHpLayoutEnabledChanged,
                OnEnabledChanged);
            _enabled = true;
        }

        public void OnEnabledChanged(object obj)
        {
            // The payload must be a boxed bool; null or any other type throws when unboxed.
            _enabled = (bool)obj;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _enabled;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            //notify the hanging protocols model that we want to start editing the current layout
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpSeriesStudyEditRequested, parameter);
        }

        #endregion
    }
}
