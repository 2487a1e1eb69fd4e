/*
 * Design-time item view model that starts selected, with a fixed height of 160 for layout
 * previews.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.HPLayouts
{
    public class DesignHpMammoLayoutItemViewModel : HpMammoLayoutItemViewModel
    {
        public DesignHpMammoLayoutItemViewModel()
        {
            Selected = true;
            HpMammoItemHeight = 160;
        }
    }
}
