/*
 * Empty subclass of SearchTabViewModel; its parameterless constructor sets nothing beyond what the
 * base does.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterTabs
{
    public class DesignSearchTabViewModel : SearchTabViewModel
    {
        public DesignSearchTabViewModel()
        {
        }
    }
}
