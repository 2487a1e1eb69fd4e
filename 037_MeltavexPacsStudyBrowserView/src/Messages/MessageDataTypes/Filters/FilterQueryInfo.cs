/*
 * Request to run a filter query, either a full refresh or an update, over a list of filter data,
 * with a cap on the number of studies returned.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterQueryInfo
    {
        public enum QueryOperation
        {
            Refresh,
            Update
        };

        public QueryOperation QueryOperationType { get; set; }
        public List<FilterData> FilterDictionaries { get; set; }
        public int MaxStudies { get; set; }
    }
}
