/*
 * Design-time PreliminaryReportsFilterViewModel whose parameterless constructor only calls the
 * inherited ResetVisibility, so visibility starts in its reset state.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterLists
{
    public sealed class DesignPreliminaryReportsFilterViewModel : PreliminaryReportsFilterViewModel
    {
        public DesignPreliminaryReportsFilterViewModel()
        {
            ResetVisibility();
        }
    }
}
