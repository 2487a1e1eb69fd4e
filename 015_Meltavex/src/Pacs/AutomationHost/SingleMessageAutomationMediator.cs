using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.AutomationHost
{
    public enum AutomationMessages
    {
        StudyClosed,
        ServerImageProcessorUpdate,
        RefreshFilteredStudiesCompleted,
        StudyVisible,
        DICOMFileProcessed,
        AllStudiesClosed,
        VisibleSeriesLoaded,
        QueryResultsAvailable,
        StudyLoaded,
        StudyCloseCommandFinished,
        ControlViewModelHasDataChanged,
    }
    /// <summary>
    /// any class which wants to do a pull from automation host can use this one liner. A drop in class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SingleMessageAutomationMediator<T>
    {
        Dictionary<T, List<Action<object>>> _dictionaryOfListeners = new Dictionary<T, List<Action<object>>>();

        public void Register(T message, Action<object> callbackFunction)
        {
            if (!_dictionaryOfListeners.ContainsKey(message))
            {
                _dictionaryOfListeners.Add(message, new List<Action<object>>());
            }
            _dictionaryOfListeners[message].Add(callbackFunction);
        }

        /// <summary>
        /// a boilerplate wrapper for the host application to invoke it.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="callbackFunction"></param>
        public void Register(T message, Action callbackFunction)
        {
            Register(message, (_) => callbackFunction());
        }

        public void NotifyColleagues(T message, object args)
        {
            if (_dictionaryOfListeners.ContainsKey(message))
            {
                //The list is modified while notifying, so iterate over a copy of it.
                foreach (var colleague in new List<Action<object>>(_dictionaryOfListeners[message]))
                {
                    colleague(args);
                    _dictionaryOfListeners[message].RemoveAt(0);
                }
            }
        }

        public void NotifyColleagues(T message)
        {
            NotifyColleagues(message, null);
        }
    }

    public class PACSViewerSingleMessageAutomationMediator : SingleMessageAutomationMediator<AutomationMessages>
    {
        private static readonly PACSViewerSingleMessageAutomationMediator instance = new PACSViewerSingleMessageAutomationMediator();

        public static PACSViewerSingleMessageAutomationMediator Instance
        {
            get
            {
                return instance;
            }
        }

        private PACSViewerSingleMessageAutomationMediator() { }
    }
}
