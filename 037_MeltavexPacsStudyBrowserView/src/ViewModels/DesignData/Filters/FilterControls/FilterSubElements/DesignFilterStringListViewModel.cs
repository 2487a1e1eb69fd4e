/*
 * Subclasses FilterStringListViewModel only to give it a fixed FilterName, "Saved Filters", in its
 * parameterless constructor; nothing else changes.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterSubElements
{
    public class DesignFilterStringListViewModel : FilterStringListViewModel
    {
        public DesignFilterStringListViewModel()
        {
            FilterName = "Saved Filters";
        }
    }
}
