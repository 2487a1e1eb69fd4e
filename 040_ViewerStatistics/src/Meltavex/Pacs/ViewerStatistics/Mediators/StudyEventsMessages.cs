/*
 * Message keys for study lifecycle events; the timing tracker subscribes to every one except
 * MammoOpenNextFromStudy.
 */
namespace Meltavex.Pacs.ViewerStatistics.Mediators
{
    using Meltavex.Shared.Messaging;

    public enum StudyEventsMessages
    {
        OpenStudy,
        AllImagesLoaded,
        CloseStudy,
        StudyClosed,
        FirstImageVisible,
        AllSeriesVisible,
        MammoOpenNextFromStudy,
    }
}
