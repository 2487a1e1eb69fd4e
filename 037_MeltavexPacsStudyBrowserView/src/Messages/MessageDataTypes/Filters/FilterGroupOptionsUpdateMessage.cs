/*
 * Asks a filter list to refresh the options of one multi-select filter group; when a list is set,
 * Execute passes this message to that list's update method.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class FilterGroupOptionsUpdateMessage : IDirectedCall
    {
        public FilterGroupMultiSelectViewModel FilterGroupToUpdate;
        public FilterListViewModel FilterList;
        /// <summary>
        /// FilterList must be non-null here, since its tab type is read; the group is printed
        /// through its own ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "Filter Update for {0}: {1}",
                FilterList.ListTabType,
                FilterGroupToUpdate);
        }
        public bool UseDirectCall { get { return FilterList != null; } }
        public void Execute()
        {
            if (FilterList != null)
            {
                FilterList.UpdateGroupOptionFilterList(this);
            }
        }
    }
}
