/*
 * Empty subclass of SearchTabViewModel, the same base as DesignSearchTabViewModel; its constructor
 * adds nothing to the base.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterTabs
{
    public class DesignAssignedWorklistTabViewModel : SearchTabViewModel
    {
        public DesignAssignedWorklistTabViewModel()
        {
        }
    }
}
