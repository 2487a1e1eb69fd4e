/*
 * Pairs a data source name with whether extended queries are allowed for it.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataSource
{
    public class DataSourceAllowExtendedQueriesMessage
    {
        public string DataSource;
        public bool AllowExtendedQueries;
    }
}
