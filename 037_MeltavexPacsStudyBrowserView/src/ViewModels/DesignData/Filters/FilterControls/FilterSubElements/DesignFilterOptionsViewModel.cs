/*
 * Presets FilterOptionsViewModel with fixed values: HideFilterOptionsControls false and
 * AllowAutoLoadResultsSetting true, both set in the parameterless constructor.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterSubElements
{
    public class DesignFilterOptionsViewModel : FilterOptionsViewModel
    {
        public DesignFilterOptionsViewModel()
        {
            HideFilterOptionsControls = false;
            AllowAutoLoadResultsSetting = true;
        }
    }
}
