/*
 * Asks a filter list to update its filters for DICOM; when a list is set, Execute calls that list
 * directly.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public class UpdateListForDICOM : IDirectedCall
    {
        public FilterListViewModel FilterList;
        /// <summary>
        /// False when no list is set; in that case Execute does nothing.
        /// </summary>
        public bool UseDirectCall { get { return FilterList != null; } }

        public void Execute()
        {
            if (FilterList != null)
            {
                FilterList.OnUpdateFiltersForDICOM();
            }
        }
    }
}
