/*
 * Debounces filtered-study selection changes. Each FilteredStudyChanged message stores the study
 * and restarts a 250 ms one-shot timer. Only when the timer runs out is the last stored study
 * sent, on the UI dispatcher: first as an internal message, then as an outgoing
 * FilteredStudySelected message. For example, three changes 100 ms apart produce a single pair of
 * messages about 250 ms after the third.
 */
using System;
using System.Timers;
using System.Windows.Threading;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Shared.Messaging;
using Timer = System.Timers.Timer;

namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public class StudySelectionHelper
    {
        #region Member Data

        private BrowserStudyModel _lastStudySelected;
        private bool _registeredForMessages;
        private readonly Timer _selectionEventsDelayTimer;

        #endregion


        #region Constructor

        public StudySelectionHelper()
        {
            // Because AutoReset is false, the timer fires once per Start.
            _selectionEventsDelayTimer = new Timer {AutoReset = false, Interval = 250};
            _selectionEventsDelayTimer.Elapsed += SelectionEventsDelayTimerOnElapsed;
            _selectionEventsDelayTimer.Stop();
        }

        #endregion


        #region Timer Event Handling

        private void SelectionEventsDelayTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            _selectionEventsDelayTimer.Stop();
            // Elapsed runs off the UI thread, so sending is marshalled through the dispatcher with
            // a blocking Invoke. If there is no dispatcher, nothing is sent and the change is
            // dropped.
            Dispatcher uiDispatcher = MediatorDispatcher.GetUIDDispatcher();
            if (uiDispatcher != null)
            {
                uiDispatcher.Invoke(new Action(SendSelectionMessage), null);
            }
        }

        #endregion


        #region Private Utility

        private void SendSelectionMessage()
        {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.FilterStudySelectedInternal, _lastStudySelected);
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilteredStudySelected, _lastStudySelected);
        }

        #endregion


        #region Message Handling

        public void RegisterForMessages()
        {
            // Prevents the handler from being registered twice when this is called repeatedly.
            if (!_registeredForMessages)
            {
                _registeredForMessages = true;
                StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.FilteredStudyChanged, OnFilteredStudyChanged);
            }
        }

        private void OnFilteredStudyChanged(object obj)
        {
            // A payload that is not a BrowserStudyModel is stored as null and is still sent when
            // the timer fires.
            _lastStudySelected = obj as BrowserStudyModel;
            _selectionEventsDelayTimer.Stop();
            _selectionEventsDelayTimer.Start();
        }

        #endregion
    }
}
