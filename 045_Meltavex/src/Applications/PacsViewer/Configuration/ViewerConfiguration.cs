/*
 * Keeps one shared instance that holds two configuration processors and reacts to viewer
 * statistics configuration changes. Initialize adds both processors to ConfigurationManager and
 * then subscribes to the change message through ConfigurationMediator. DeInitialize removes the
 * two processors. Each time a statistics configuration arrives, the handler builds a logger
 * setting. Logging is switched on only when the expiration date is near enough and this machine is
 * listed, and the setting is then handed to Logger.
 */
using System;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Configuration;
using Meltavex.Pacs.ViewerStatistics;
using Meltavex.Pacs.ViewerStatistics.Logging;

namespace Meltavex.Applications.PacsViewer.Configuration
{
    public class ViewerConfiguration
    {
        private readonly PerformanceConfigurationProcessor _performanceConfigurationProcessor =
            new PerformanceConfigurationProcessor();

        public static ViewerConfiguration Instance
        {
            get { return _Instance; }
        }

        private readonly ManagedViewerStaticsConfigurationProcessor _viewerStatisticsProcessor = new ManagedViewerStaticsConfigurationProcessor();

        /// <summary>
        /// Created during type initialization, so Instance returns the same object for the life of
        /// the process.
        /// </summary>
        private static readonly ViewerConfiguration _Instance = new ViewerConfiguration();

        /// <summary>
        /// Both processors are added to ConfigurationManager before the change message is
        /// registered.
        /// </summary>
        public void Initialize()
        {
            ConfigurationManager.Add(_performanceConfigurationProcessor);
            ConfigurationManager.Add(_viewerStatisticsProcessor);
            RegisterMessages();
        }

        public void RegisterMessages()
        {
            ConfigurationMediator.Instance.Register(ConfigurationMessages.ViewerStatisticsConfigurationChanged, OnViewerStatisticsChanged, null);
        }

        /// <summary>
        /// Ignores any payload that is not a ManagedViewerStatisticsConfiguration.
        /// </summary>
        void OnViewerStatisticsChanged(object obj)
        {
            ManagedViewerStatisticsConfiguration statsConfiguration = obj as ManagedViewerStatisticsConfiguration;
            if (statsConfiguration != null)
            {
                LoggerSetting loggingSetting = new LoggerSetting();

                string machineName = Environment.MachineName.ToLower();

                DateTime expirationDate;
                // This starts at TimeSpan.MaxValue, and keeps that value when the date cannot be
                // parsed or is already past. Its Days count is then so large that the check below
                // fails unless MaxDaysForLogging is larger still. For example, an expiration three
                // days ahead with MaxDaysForLogging of 7 gives 3 < 7, so logging is enabled.
                TimeSpan timeUntilExpiration = TimeSpan.MaxValue;
                if (DateTime.TryParse(statsConfiguration.ExpirationDate, out expirationDate) && expirationDate > DateTime.Now)
                {
                    timeUntilExpiration = expirationDate - DateTime.Now;
                }

                // The machine test is a case-insensitive substring search over the whole
                // ApplyToMachines string. A machine name that appears inside a longer listed name
                // also matches.
                if (timeUntilExpiration.Days < _viewerStatisticsProcessor.MaxDaysForLogging && 
                    statsConfiguration.ApplyToMachines.ToLower().Contains(machineName))
                {
                    loggingSetting.Enabled = true;
                    loggingSetting.ReadConfiguration(statsConfiguration.LoggingElements);
                }
                   
                // Logger is notified on every valid payload, including when the setting was not
                // enabled here. This lets a change also turn logging off.
                Logger.Instance.NCCConfigurationChanged(loggingSetting);
            }
        }

        public void DeInitialize()
        {
            ConfigurationManager.Remove(_performanceConfigurationProcessor);
            ConfigurationManager.Remove(_viewerStatisticsProcessor);
        }

        /// <summary>
        /// A temporary hook to Performance Configuration.
        /// </summary>
        public PerformanceConfiguration PerformanceSettings
        {
            get { return _performanceConfigurationProcessor.Configuration; }
        }
    }
}
