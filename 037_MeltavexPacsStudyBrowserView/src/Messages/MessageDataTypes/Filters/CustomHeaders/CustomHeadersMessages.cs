/*
 * Two messages carrying lists of custom header strings: one for the active filters as a whole, the
 * other for a single given filter list.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomHeaders
{
    public class ActiveFiltersCustomHeadersMessage
    {
        public List<string> CustomHeaders;
    }

    public class SingleFilterCustomHeadersMessage
    {
        public List<string> CustomHeaders;
        public FilterListViewModel FilterList;
    }
}
