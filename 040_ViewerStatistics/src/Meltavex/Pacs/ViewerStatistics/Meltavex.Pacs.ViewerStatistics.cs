/*
 * Connects the statistics listeners to their message sources according to the logger's settings,
 * and starts the logger's background tasks at most once. RegisterForMessages may run more than
 * once, for example after the NCC configuration changes. The per-listener flags make each listener
 * register only once, and no code here ever unregisters one.
 */
namespace Meltavex.Pacs.ViewerStatistics
{
    using Logging;

    public class Startup
    {
        private readonly StudyBrowserCommandListener mViewerMenuStatistics = new StudyBrowserCommandListener();
        private readonly StudyTimingListener mStudyStatistics = new StudyTimingListener();
        private readonly ViewerCommandListener mViewerCommands = new ViewerCommandListener();
        private readonly StudyTimingTracker mApplicationEvents = new StudyTimingTracker();

        private bool mBackgroundTasksRunning = false;
        private bool mMenuCommandStatsRegistered = false;
        private bool mStudyStatisticsRegistered = false;
        private bool mImageCreationStatisticsRegistered = false;
        private bool mViewerCommandsRegistered = false;

        private static readonly Startup mInstance = new Startup();
        public static Startup Instance
        {
            get { return mInstance; }
        }

        public void RegisterForMessages()
        {
            // The first call reads the settings and, if the store has no file, builds and saves
            // defaults.
            if (Logger.Instance.IsLoggingEnabled())
            {
                var startBackgroundTasks = false;
                // True when any setting's switch covers this type, which is what decides whether a
                // listener is attached.
                if (Logger.Instance.IsLoggingEnabledForMessageType(MessageTypes.StudyBrowserMenuCommand))
                {
                    if (!mMenuCommandStatsRegistered)
                    {
                        mViewerMenuStatistics.RegisterHandlers();
                        startBackgroundTasks = true;
                        mMenuCommandStatsRegistered = true;
                    }
                }
                if (Logger.Instance.IsLoggingEnabledForMessageType(MessageTypes.StudyOpenCloseTimes))
                {
                    if (!mStudyStatisticsRegistered)
                    {
                        // StudyOpenCloseTimes is served by mApplicationEvents, while the
                        // StudyOpenCloseStatistics branch below attaches mStudyStatistics.
                        mApplicationEvents.RegisterHandlers();
                        startBackgroundTasks = true;
                        mStudyStatisticsRegistered = true;
                    }
                }
                if (Logger.Instance.IsLoggingEnabledForMessageType(MessageTypes.StudyOpenCloseStatistics))
                {
                    if (!mImageCreationStatisticsRegistered)
                    {
                        mStudyStatistics.RegisterHandlers();
                        startBackgroundTasks = true;
                        mImageCreationStatisticsRegistered = true;
                    }
                }
                if (Logger.Instance.IsLoggingEnabledForMessageType(MessageTypes.ViewerCommand))
                {
                    if (!mViewerCommandsRegistered)
                    {
                        mViewerCommands.RegisterHandlers();
                        startBackgroundTasks = true;
                        mViewerCommandsRegistered = true;
                    }
                }

                // Tasks start only if this call registered at least one new listener and no
                // earlier call here started them. The flag does not track tasks started elsewhere,
                // such as after a failed settings read.
                if (startBackgroundTasks)
                {
                    if (!mBackgroundTasksRunning)
                    {
                        Logger.Instance.StartBackgroundTasks();
                        mBackgroundTasksRunning = true;
                    }
                }

            }


        }
    }
}
