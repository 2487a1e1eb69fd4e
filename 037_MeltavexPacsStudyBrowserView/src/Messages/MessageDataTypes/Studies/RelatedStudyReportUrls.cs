/*
 * Holds two report URL strings, a first one and a second one.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies
{
    public class RelatedStudyReportUrls
    {
        public string FirstUrl { get; set; }
        public string SecondUrl { get; set; }
    }
}
