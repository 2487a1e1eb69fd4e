/*
 * Debounces filter-driven study queries for one IFilterControl. The constructor registers three
 * FilterMediator handlers and prepares a one-shot timer. Combo check, selection and text changes
 * each restart the countdown with its own delay, and the elapsed timer runs the query on the UI
 * dispatcher. An explicit auto-query message runs at once and cancels any pending countdown.
 */
using System;
using System.Timers;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters
{

    public class FilterEventManager
    {

        private readonly IFilterControl _filterControl;
        private readonly Timer _autoLoadTimer = new Timer();

        public FilterEventManager(IFilterControl filterControl)
        {
            _filterControl = filterControl;
            RegisterForMessages();
            SetupAutoLoadTimer();
        }

        private void RegisterForMessages()
        {
            FilterMediator.Instance.Register(FilterMessages.AutoQueryStudiesEventTriggered, OnAutoQueryStudiesEvent);
            FilterMediator.Instance.Register(FilterMessages.ComboCheckStateChanged, OnComboCheckStateChanged);
            FilterMediator.Instance.Register(FilterMessages.AutoLoadTimerEventOccurred, ResetAutoLoadTimerIfNeeded);
        }

        private void SetupAutoLoadTimer()
        {
            // With AutoReset false, the timer fires once per Start, so a burst of changes yields a
            // single query after the last one.
            _autoLoadTimer.Enabled = false;
            _autoLoadTimer.AutoReset = false;
            _autoLoadTimer.Elapsed += AutoLoadTimerOnElapsed;
        }

        private void AutoLoadTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Elapsed fires on a thread-pool thread, so the query is posted through the UI
            // dispatcher rather than run directly.
            MediatorDispatcher.GetUIDDispatcher().BeginInvoke(new Action(OnAutoQueryStudiesEvent));
        }

        private void OnAutoQueryStudiesEvent()
        {
            OnAutoQueryStudiesEvent(null);
        }

        private void OnAutoQueryStudiesEvent(object obj)
        {
            // Stopping first keeps a pending countdown from firing a second query after this one.
            _autoLoadTimer.Stop();
            _filterControl.UpdateStudiesFromQuery(obj);
        }

        private void OnComboCheckStateChanged(object obj)
        {
            ResetAutoLoadTimer(800);
        }

        public void ResetAutoLoadTimer(int milliseconds)
        {
            _autoLoadTimer.Stop();
            _autoLoadTimer.Interval = milliseconds;
            _autoLoadTimer.Start();
        }

        /// <summary>
        /// Objects that are not FilterChangedData are ignored. For example, a selection change
        /// followed by a text change 300 ms later leaves one countdown of 2500 ms, measured from
        /// the text change.
        /// </summary>
        private void ResetAutoLoadTimerIfNeeded(object obj)
        {
            var changedData = obj as FilterChangedData;
            if (changedData != null)
            {
                // Other changes (configuration) never trigger a query and do not reset a pending
                // countdown.
                if (changedData.ChangeType == FilterChangedData.ChangeOriginationType.Other)
                {
                    return;
                }
                if (changedData.ChangeType == FilterChangedData.ChangeOriginationType.SelectionChange)
                {
                    ResetAutoLoadTimer(500);
                }
                if (changedData.ChangeType == FilterChangedData.ChangeOriginationType.TextChange)
                {
                    ResetAutoLoadTimer(2500);
                }
            }
        }



    }
}
