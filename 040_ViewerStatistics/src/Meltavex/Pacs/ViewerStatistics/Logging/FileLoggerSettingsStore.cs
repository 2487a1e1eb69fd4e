/*
 * Loads and saves logger settings as XML in a fixed file under the user's local application data.
 * Reading returns null when the file does not exist, the deserialized settings when it parses, and
 * defaults with the NCC setting enabled when it fails. A failed read also starts the logger's
 * background tasks, logs the error, and blocks every later write, so the unreadable file is never
 * overwritten.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Pacs.ViewerStatistics.Interface;

namespace Meltavex.Pacs.ViewerStatistics.Logging
{
    public class FileLoggerSettingsStore : IViewerLoggerSettingsStore
    {
        readonly string mSettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    @"Meltavex\PacsViewer", "ViewerStatisticsLoggingSettings.xml");
        /// <summary>
        /// This flag is set only by a failed read and is never cleared, so writes stay blocked for
        /// the rest of this instance's life.
        /// </summary>
        private bool _settingsFileContainedError;

        public LoggerSettings ReadLoggerSettings()
        {
            if (File.Exists(mSettingsFile))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(LoggerSettings));
                    using (Stream fs = File.Open(mSettingsFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (var reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        return (LoggerSettings)serializer.Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    _settingsFileContainedError = true;
                    var loggerSettings = new LoggerSettings();
                    loggerSettings.CreateDefaultLoggerSettings();
                    loggerSettings.NCCSetting.Enabled = true;
                    // The background tasks are started here so the error queued on the next line
                    // is written out to the staging files.
                    Logger.Instance.StartBackgroundTasks();
                    Logger.Instance.Log(MessageTypes.Errors, string.Format("Unable to load logging settings: {0}", e.Message));
                    return loggerSettings;
                }
            }
            // A null result tells the caller that no file exists, and the caller then builds
            // defaults and writes them.
            return null;

        }

        public void WriteLoggerSettings(LoggerSettings settings)
        {
            if (_settingsFileContainedError)
            {
                // Chance file is corrupted or the xml needs to change ( version mismatch).
                // Don't overwrite (FallBack to Defaults)
                return;
            }
            var serializer = new XmlSerializer(typeof(LoggerSettings));
            // FileMode.Create truncates an existing file. It throws if the folder does not exist.
            using (Stream fs = File.Open(mSettingsFile, System.IO.FileMode.Create))
            {
                serializer.Serialize(fs, settings);
            }
        }
    }
}
