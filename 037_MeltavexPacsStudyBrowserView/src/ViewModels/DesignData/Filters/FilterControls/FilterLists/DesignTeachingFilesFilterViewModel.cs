/*
 * Design-time TeachingFilesFilterViewModel whose parameterless constructor only calls the
 * inherited ResetVisibility, so visibility starts in its reset state.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterLists
{
    public sealed class DesignTeachingFilesFilterViewModel : TeachingFilesFilterViewModel
    {
        public DesignTeachingFilesFilterViewModel()
        {
            ResetVisibility();
        }
    }
}
