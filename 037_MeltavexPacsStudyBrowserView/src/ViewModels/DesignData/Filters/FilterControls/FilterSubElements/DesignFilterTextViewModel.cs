/*
 * Subclasses FilterTextViewModel only to set a fixed FilterName, "Institution", in the
 * parameterless constructor; nothing else is changed.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterSubElements
{
    public class DesignFilterTextViewModel : FilterTextViewModel
    {
        public DesignFilterTextViewModel()
        {
            FilterName = "Institution";
        }
    }
}
