/*
 * Design-time CustomQueryItem: the constructor sets Filter to a new CustomQueryFilterViewModel,
 * built with false and then enabled, and marks the item as deletable.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterLists
{
    public class DesignCustomQuery : Meltavex.Pacs.StudyBrowserView.Models.Filters.CustomQueryItem
    {
        public DesignCustomQuery()
        {
            Filter = new CustomQueryFilterViewModel(false) { Enabled = true };
            CanBeDeleted = true;
        }
    }
}
