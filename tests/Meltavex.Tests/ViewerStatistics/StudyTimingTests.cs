/*
 * Runs the viewer statistics end to end inside a fresh temporary folder. It writes logger settings
 * with one enabled open/close timing log, hands the store to the Logger singleton and registers
 * the statistics for messages. It then sends open, menu, all-loaded and shutdown notifications
 * through the mediators. Finally it polls the output folder for the moved log and expects exactly
 * one timing line. XDG_DATA_HOME is redirected and restored, because on Unix .NET resolves
 * LocalApplicationData from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerStatistics;
using Meltavex.Pacs.ViewerStatistics.Logging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Xunit;

namespace Meltavex.Tests.ViewerStatistics
{
    public class StudyTimingTests
    {
        // The statistics settings file enables the open/close timings of one log; the Bootstrapper
        // starts the statistics (Startup.RegisterForMessages); the viewer then sends its messages,
        // and on shutdown the log is moved from staging to the setting's output folder.
        [Fact]
        public void AStudyOpenedAndLoadedLeavesOneTimingLine()
        {
            // The "N" format gives a GUID without dashes, so each run gets its own folder.
            string root = Path.Combine(Path.GetTempPath(), "stats-" + Guid.NewGuid().ToString("N"));
            string output = Path.Combine(root, "Out");
            string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The settings file lives under the local application data folder: here, a fresh one.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            try
            {
                Directory.CreateDirectory(output);
                // This creates the settings folder under the redirected local application data
                // before the store writes into it.
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Meltavex\PacsViewer"));
                var settings = new LoggerSettings
                {
                    NCCSetting = new LoggerSetting { Name = "NCCLog" },
                    AdditionalSettings = new List<LoggerSetting> { new LoggerSetting { Name = "OpenCloseStats", Enabled = true, StudyOpenCloseTimes = true, OutputDirectory = output } },
                    StagingDirectory = Path.Combine(root, "Staging"),
                };
                var store = new FileLoggerSettingsStore();
                store.WriteLoggerSettings(settings);
                Logger.Instance.SettingsStore = store;

                Startup.Instance.RegisterForMessages();

                var study = new BrowserStudyModel { Accession = "ACC7", StudyUID = "1.2.3.7", Modality = "CT" };
                StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.OpenStudy, study);
                // A menu command falls between the open and the loaded events; the single-line
                // assert shows it adds no line to this log.
                ViewerEventsMediator.Instance.NotifyColleagues(ViewerEventsMessages.ViewerMenuCommandSelected, "Zoom");
                // This is a new model object that carries the same accession and UID, not the
                // instance that was opened.
                StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.AllImagesLoaded, new BrowserStudyModel { Accession = "ACC7", StudyUID = "1.2.3.7", Modality = "CT" });
                Thread.Sleep(500);
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplicationShuttingDown, null, false);

                string[] files = new string[0];
                // Polls up to 100 times at 100 ms, about ten seconds, because the log is moved
                // from staging only after the shutdown message.
                for (int i = 0; i < 100 && files.Length == 0; i++)
                {
                    Thread.Sleep(100);
                    files = Directory.GetFiles(output, "*OpenCloseStats*.txt");
                }
                Assert.Single(files);
                string[] lines = File.ReadAllLines(files[0]);
                Assert.Single(lines);
                Assert.Contains("<StudyOpenCloseTimes> - Study with accession ACC7 took ", lines[0]);
                Assert.EndsWith(" seconds to open all images", lines[0]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
                // A folder that is still locked or half deleted is ignored so that cleanup cannot
                // fail the test.
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }
    }
}
