/*
 * Fills the mammography layout panel with sample content for the designer: a 170-high panel with a
 * title, visible menu controls and seven items.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.HPLayouts
{
    public class DesignHpMammoLayoutPanelViewModel : HpMammoLayoutPanelViewModel
    {
        public DesignHpMammoLayoutPanelViewModel()
        {
            HpMammoItemsPanelHeight = 170;
            HpMammoLayoutTitle = "Mammography Layouts";
            MenuControlsVisiblility = Visibility.Visible;

            // Create some sample viewmodels 
            for (uint i = 0; i < 7; i++)
            {
                // Items use the base item type rather than DesignHpMammoLayoutItemViewModel, so
                // Selected keeps its default. Each item wraps a panel image built from the loop
                // index, 0 through 6, with a null second argument. Its height of 160 sits inside
                // the 170-high panel.
                var hpMammoLayoutItemViewModel = new HpMammoLayoutItemViewModel()
                {
                    HpMammoItemHeight = 160,
                    MammoPanelImage = new HpMammoLayoutPanelImage()
                    {
                        DisplaySetPresentationGroupDefinitionViewModel = null,
                        HpPanelImage = new HPLayoutPanelImage(i, null),
                    }
                };
                HpMammoLayoutItemViewModels.Add(hpMammoLayoutItemViewModel);
            }
        }
    }
}
