/*
 * Single-filter tab shown through the SearchTemplate with the search header.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;


namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public class SearchTabViewModel : SingleFilterTab
    {
        public SearchTabViewModel()
        {
            TemplateName = "SearchTemplate";
            // Sets the field directly, so construction sends no PropertyChanged or
            // FilterTabNameChanged.
            _header = Strings.Search;
        }
    }
}
