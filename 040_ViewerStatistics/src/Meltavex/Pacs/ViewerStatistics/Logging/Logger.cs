using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.ViewerStatistics.Interface;

namespace Meltavex.Pacs.ViewerStatistics.Logging
{
    /// <summary>
    /// Process-wide logger. Log queues messages; background tasks split them per setting, flush to
    /// staging every minute and move the files to output folders.
    /// </summary>
    public class Logger
    {
        private static readonly Logger mInstance = new Logger();
        public static Logger Instance
        {
            get { return mInstance; }
        }
        /// <summary>
        /// The class that handles storing and retrieving settings for the logger, For example: Defines is logging is enabled and the output file
        /// </summary>
        private LoggerSettings mLoggerSettings;
        /// <summary>
        /// Queue to be used to cache messages to be logged.  Messages will be appended to queue and
        /// </summary>
        private readonly Queue<LogMessage> mMessagesToLog = new Queue<LogMessage>();
        /// <summary>
        /// Locker object for the message queue
        /// </summary>
        private readonly object mMessageLock = new object();
        /// <summary>
        /// Strings that have been split into the setting based on the setting's enabled logging parameters
        /// </summary>
        private readonly Dictionary<int, StringBuilder> mSettingLogs = new Dictionary<int, StringBuilder>();
        /// <summary>
        /// Locker object for the setting logs dictionary
        /// </summary>
        private readonly object mSettingLogsLock = new object();
        /// <summary>
        /// A lock object to wait to ensure that messages are not ready to be split into the setting logs before flushing the setting logs
        /// </summary>
        private readonly ManualResetEvent mFlushLogsEvent = new ManualResetEvent(false);
        /// <summary>
        /// Wait handle to ensure that background log thread does not exit before being completed
        /// </summary>
        private readonly ManualResetEvent mLoggingShutdownEvent = new ManualResetEvent(false);
        /// <summary>
        /// Wait handle to ensure that background thread does not exit duplicating logs before being copied
        /// </summary>
        private readonly ManualResetEvent mMessageCopyEvent = new ManualResetEvent(false);

        private object mLock = new object();
        private bool mBackgroundTasksShutdown = false;

        private IViewerLoggerSettingsStore mIViewerLoggerSettingsStore = new FileLoggerSettingsStore();
        public IViewerLoggerSettingsStore SettingsStore
        {
            get
            {
                return mIViewerLoggerSettingsStore;
            }
            set
            {
                mIViewerLoggerSettingsStore = value;
            }
        }


        /// <summary>
        /// Lazily loads settings. When no file exists, defaults are created and saved. Any
        /// configured staging directory is applied to FileHelper.
        /// </summary>
        private void ReadLoggerSettings()
        {
            lock (mLock)
            {
                mLoggerSettings = mIViewerLoggerSettingsStore.ReadLoggerSettings();
            }
            if (mLoggerSettings == null)
            {
                mLoggerSettings = new LoggerSettings();
                mLoggerSettings.CreateDefaultLoggerSettings();
                lock (mLock)
                {
                    mIViewerLoggerSettingsStore.WriteLoggerSettings(mLoggerSettings);
                }
            }
            // Setup Logging Staging
            if (mLoggerSettings != null)
            {
                if (!string.IsNullOrEmpty(mLoggerSettings.StagingDirectory))
                {
                    FileHelper.Instance.StagingDirectory = mLoggerSettings.StagingDirectory;
                }
            }

        }


        /// <summary>
        /// Only a change in the enable flags counts, and only the flags are taken: the NCC setting
        /// keeps its name and output directory. Registration runs before the write so newly enabled
        /// types start logging.
        /// </summary>
        public void NCCConfigurationChanged(LoggerSetting newSetting)
        {
            if (mLoggerSettings == null)
            {
                ReadLoggerSettings();
            }
            if (mLoggerSettings != null)
            {
                if (!mLoggerSettings.NCCSetting.IsSame(newSetting))
                {
                    // Copied into the NCC setting itself: AllSettings, which the logging reads, holds
                    // that object (a replacement would stay unseen and lack the output directory).
                    var nccSetting = mLoggerSettings.NCCSetting;
                    nccSetting.Enabled = newSetting.Enabled;
                    nccSetting.StudyBrowserMenuEvents = newSetting.StudyBrowserMenuEvents;
                    nccSetting.StudyOpenCloseTimes = newSetting.StudyOpenCloseTimes;
                    nccSetting.StudyOpenCloseStatistics = newSetting.StudyOpenCloseStatistics;
                    nccSetting.ViewerCommandEvents = newSetting.ViewerCommandEvents;
                    Startup.Instance.RegisterForMessages();
                    lock (mLock)
                    {
                        mIViewerLoggerSettingsStore.WriteLoggerSettings(mLoggerSettings);
                    }
                }
            }
          
        }

        public bool IsLoggingEnabled()
        {
            if (mLoggerSettings == null)
            {
                ReadLoggerSettings();
            }

            if (mLoggerSettings != null)
            {
                if (mLoggerSettings.AllSettings.Any(x => x.Enabled))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Must run at most once per process; Startup guards this. Each call starts another set of
        /// loops and another shutdown registration.
        /// </summary>
        public void StartBackgroundTasks()
        {
            Task.Factory.StartNew(ProcessLogMessages);
            Task.Factory.StartNew(FlushSettingsLogs);
            Task.Factory.StartNew(CopyFilesToOutputLocations);

            // Gracefully exit on shutdown
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ApplicationShuttingDown, EndBackgroundTasks);
        }

        private void CopyFilesToOutputLocations()
        {
            while (!mBackgroundTasksShutdown)
            {
                // Wakes after 55 minutes or on the shutdown signal from FlushSettingsLogs, so the
                // final flush is written before files are moved.
                mMessageCopyEvent.WaitOne(TimeSpan.FromMinutes(55));
                foreach (var setting in mLoggerSettings.AllSettings)
                {
                    FileHelper.Instance.CopyFilesForSettingToOutputDirectory(setting, mBackgroundTasksShutdown);
                }
            }
        }

        /// <summary>
        /// Perform cleanup of background task.
        /// </summary>
        /// <param name="obj"></param>
        public void EndBackgroundTasks(object obj)
        {
            // Setting the flush event releases ProcessLogMessages so it can drain the queue and
            // exit. Settings are saved, unless the store has blocked writes.
            mBackgroundTasksShutdown = true;
            // Allow Background Thread to escape if waiting.
            mFlushLogsEvent.Set();
            // Allow error log cleanup
            lock (mLock)
            {
                mIViewerLoggerSettingsStore.WriteLoggerSettings(mLoggerSettings);
            }
        }

        /// <summary>
        /// Background task to process log messages in the queue.  The messages are split into enabled settings and will then be 
        /// output periodically to the temp staging location.  Another task will pick up the messages and perform relocation  to their final destination.
        /// </summary>
        private void ProcessLogMessages()
        {
            while (!mBackgroundTasksShutdown)
            {
                if (mLoggerSettings != null)
                {
                    // Blocks until Log signals new messages or shutdown begins.
                    mFlushLogsEvent.WaitOne();
                    bool messagesExist;
                    lock (mMessageLock)
                    {
                        messagesExist = mMessagesToLog.Count > 0;
                    }
                    while (messagesExist)
                    {
                        LogMessage toLog;
                        lock (mMessageLock)
                        {
                            toLog = mMessagesToLog.Dequeue();
                        }
                        if (toLog != null)
                        {
                            foreach (var setting in mLoggerSettings.AllSettings)
                            {
                                AppendMessageTextToSetting(setting, toLog);
                            }
                            // A short pause per message throttles this background thread.
                            Thread.Sleep(10);
                            lock (mMessageLock)
                            {
                                messagesExist = mMessagesToLog.Count > 0;
                            }
                        }
                    }
                    if (mBackgroundTasksShutdown)
                    {
                        // Releases FlushSettingsLogs early so the last messages get flushed before
                        // shutdown.
                        mLoggingShutdownEvent.Set();
                        return;
                    }
                    // Reset only after the queue is seen as empty. A Log call that races this can
                    // leave its message queued until the next Log.
                    mFlushLogsEvent.Reset();
                }
            }

        }

        /// <summary>
        /// Append a message to a setting string
        /// </summary>
        /// <param name="setting">The setting Messages are being appended to</param>
        /// <param name="message">The message being appended</param>
        private void AppendMessageTextToSetting(LoggerSetting setting, LogMessage message)
        {
            if (setting != null && setting.Enabled)
            {
                if (setting.SupportsType(message.Type))
                {
                    lock (mSettingLogsLock)
                    {
                        if (!mSettingLogs.ContainsKey(setting.ID))
                        {
                            mSettingLogs[setting.ID] = new StringBuilder();
                        }
                        mSettingLogs[setting.ID].AppendLine(message.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Dump log messages to temp staging directory.  Messages are dumped on a timed interval (currently every minute).  This is done to reduce the slowdown
        /// caused to the main application thread between IO requests.  Once the messages are dumped out to the staging location they will be copied to their final destinations
        /// by a separate thread.
        /// </summary>
        private void FlushSettingsLogs()
        {
            while (!mBackgroundTasksShutdown)
            {
                // Normally this is a one-minute timer. After shutdown, when the event stays set,
                // it returns at once.
                mLoggingShutdownEvent.WaitOne(TimeSpan.FromMinutes(1));
                if (mLoggerSettings != null)
                {
                    foreach (var setting in mLoggerSettings.AllSettings)
                    {
                        if (setting.Enabled)
                        {
                            var messages = string.Empty;
                            lock (mSettingLogsLock)
                            {
                                if (mSettingLogs.ContainsKey(setting.ID))
                                {
                                    messages = mSettingLogs[setting.ID].ToString();
                                    // Copy and clear inside the lock so no appended message is
                                    // lost or written twice.
                                    mSettingLogs[setting.ID].Clear();
                                }
                            }

                            if (!string.IsNullOrEmpty(messages))
                            {
                                FileHelper.Instance.OutputMessagesBySetting(setting, messages);
                            }
                        }
                    }
                }
                if (mBackgroundTasksShutdown)
                {
                    mMessageCopyEvent.Set();
                }
            }
        }

        public bool IsLoggingEnabledForMessageType(MessageTypes messageType)
        {
            lock (mLock)
            {
                if (mLoggerSettings != null)
                {
                    if (mLoggerSettings.AllSettings.Any(x => x.SupportsType(messageType)))
                    {
                        return true;
                    }
                }
                return false;
            }

        }
        /// <summary>
        /// Timestamp is taken on the calling thread. Messages are queued even when no setting
        /// supports the type; they are dropped when split.
        /// </summary>
        public void Log(MessageTypes messageType, string message)
        {
            string appendMessage = string.Format("{0}: <{1}> - {2}", DateTime.Now, messageType, message);
            lock (mMessageLock)
            {
                mMessagesToLog.Enqueue(new LogMessage {Message=appendMessage, Type = messageType});
            }
            mFlushLogsEvent.Set();
        }
    }

    
    public class LogMessage
    {
        public string Message;
        public MessageTypes Type;
    }
}
