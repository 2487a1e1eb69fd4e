using Meltavex.Pacs.ViewerStatistics.Logging;

namespace Meltavex.Pacs.ViewerStatistics.Interface
{
    /// <summary>
    /// Interface for inverting dependency to database.
    /// </summary>
    public interface IViewerLoggerSettingsStore
    {
        /// <summary>
        /// Read the logger settings.
        /// </summary>
        LoggerSettings ReadLoggerSettings();

        /// <summary>
        /// Write the logger settings.
        /// </summary>
        /// <param name="settings">The setting to be saved.</param>
        void WriteLoggerSettings(LoggerSettings settings);
    }
}
