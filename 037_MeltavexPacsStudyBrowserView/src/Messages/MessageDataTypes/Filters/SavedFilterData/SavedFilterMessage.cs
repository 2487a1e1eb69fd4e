/*
 * Pairs a saved filter's name with the filter data stored under that name.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.SavedFilterData
{
    public class SavedFilterMessage
    {
        public string SavedFilterName { get; set; }
        public FilterData FilterSettings { get; set; }
    }
}
