/*
 * Pairs a report view creation type with an integer hash-code context.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report
{
    public class ReportViewCreationContext
    {
        public ReportViewCreationType CreationType { get; set; }
        public int HashCodeContext { get; set; }
    }
}
