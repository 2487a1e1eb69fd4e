using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AutomationHostMessage.Mediator;
using Meltavex.Pacs.Documents.Messaging;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PacsViewerHost.Mediator;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Collects timestamped messages during automated test runs and sends them to the automation
    /// host; outside automation most calls do nothing.
    /// </summary>
    public static class AutomationHelper
    {
        static readonly List<string> _Messages = new List<string>();

        static readonly List<String> _LastTestMessages = new List<String>();

        /// <summary>
        /// Set to true by ShowMessages, so the next AddMessage starts a new batch instead of
        /// appending to the one already shown.
        /// </summary>
        static bool _clearMessages = true;

        static int _reportInterval;
        static int _messageCount;

        /// <summary>
        /// This will send a message to the AutomationHost. If you want the debug.log to have the same info
        /// Use AddMessage() because this is an actual message that we might want to change later. (use SendMessage in conjunction with AddMessage
        /// if you want that info output in the debug.log as well).
        /// </summary>
        /// <param name="message">message to send to the AutomationHost</param>
        public static void SendMessage(string message)
        {
            if (App.IsAutomated && App.AutomationHost != null)
            {
                AutomationHostMediator.Instance.NotifyColleagues(AutomationHostMessages.DebugMessage, message);
                // Sent messages go only to the last-test log, not to _Messages, so ShowMessages
                // does not include them.
                AddToLastTestMessages(AddTimeInfo(message));
            }
        }

        /// <summary>
        /// Use this method if you only want this to be output in the debug.log, that way if we decide to output it to the tests
        /// with a sendmessage we can easily change that.
        /// </summary>
        /// <param name="message">message to add to the debug.log</param>
        public static void AddMessage(string message)
        {
            if (App.IsAutomated)
            {
                if (_clearMessages)
                {
                    _clearMessages = false;
                    _Messages.Clear();
                }

                string timeMessage = AddTimeInfo(message);
                _Messages.Add(timeMessage);
                AddToLastTestMessages(timeMessage);
            }
        }

        /// <summary>
        /// Keeps track of all the log messages for a test and clears them ever time the test fails.
        /// </summary>
        /// <param name="timeMessage"></param>
        private static void AddToLastTestMessages(string timeMessage)
        {
            // if there is a failure, we need to clear our saved tests.
            if (timeMessage.Contains("!"))
            {
                _LastTestMessages.Clear();
            }
            _LastTestMessages.Add(timeMessage);
        }

        private static string AddTimeInfo(string message)
        {
            // Minutes, seconds and fractional seconds only, for example "4:7.25"; the hour is
            // dropped, so times repeat every hour.
            string currentTime = DateTime.Now.ToString("m:s.FFF");
            return (string.Format("{0}: - {1}", currentTime, message));
        }


        public static void ShowMessages()
        {
            if (App.IsAutomated && App.AutomationHost != null)
            {
                AutomationHostMediator.Instance.NotifyColleagues(AutomationHostMessages.DebugMessages, _Messages);
            }
            // This is reset even when no host is present, so a later AddMessage always starts a
            // fresh list.
            _clearMessages = true;
        }

        public static void TrackStudyLoadMessages(int reportInterval)
        {
            _reportInterval = reportInterval;
            _messageCount = 0;
            DicomFileMediator.Instance.Register(DicomFileMessages.DicomFileLoaded, OnDicomFileLoaded, typeof(AutomationHelper));
        }

        private static void OnDicomFileLoaded(object obj)
        {
            _messageCount++;
            // A reportInterval of zero throws DivideByZeroException on the first loaded file. With
            // an interval of 100, messages are sent at files 100, 200 and so on.
            if (_messageCount % _reportInterval == 0)
            {
                SendMessage(string.Format("{0} DICOM File Loaded Messages Received", _messageCount));
            }
        }

        public static void StopTrackingStudyLoadMessages()
        {
            DicomFileMediator.Instance.Unregister(DicomFileMessages.DicomFileLoaded, OnDicomFileLoaded, typeof(AutomationHelper));
        }

        public static void SetDebugLogFile(string logFile, bool deleteFile)
        {
            var logMessage = new LoggingMessage()
                           {
                               LoggingFile = logFile,
                               DeletePreviousFile = deleteFile,
                           };
            AutomationHostMediator.Instance.NotifyColleagues(AutomationHostMessages.TurnOnLogging, logMessage);
        }

        public static string GetLatestTestDebugLog()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string msg in _LastTestMessages)
            {
                sb.AppendLine(msg);
            }
            return sb.ToString();
        }
    }
}
