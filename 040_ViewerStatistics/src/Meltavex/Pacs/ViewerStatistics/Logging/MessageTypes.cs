/*
 * Categories for statistics log entries; the study timing tracker tags each entry it writes with
 * StudyOpenCloseTimes.
 */
namespace Meltavex.Pacs.ViewerStatistics.Logging
{
    #region Namespaces

    using Meltavex.Pacs.ViewerStatistics.Interface;

    #endregion

    public enum MessageTypes
    {
        StudyBrowserMenuCommand,
        StudyOpenCloseTimes,
        StudyOpenCloseStatistics,
        ViewerCommand,
        PotentialDeadLock,
        Errors
    }
}
