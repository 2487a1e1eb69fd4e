/*
 * Empty subclass of TeachingFilesTabViewModel; its parameterless constructor leaves every value as
 * the base sets it.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterTabs
{
    public class DesignTeachingfilesTabViewModel : TeachingFilesTabViewModel
    {
        public DesignTeachingfilesTabViewModel()
        {
        }
    }
}
