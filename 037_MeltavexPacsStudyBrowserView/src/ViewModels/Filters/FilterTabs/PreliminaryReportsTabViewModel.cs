/*
 * Single-filter tab for preliminary reports, given extra width beyond the other single tabs.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;


namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public class PreliminaryReportsTabViewModel : SingleFilterTab
    {
        public PreliminaryReportsTabViewModel()
        {
            TemplateName = "PreliminaryReportsTemplate";
            _header = Strings.PreliminaryImpressions;
            // Gives 158 + 20 = 178 at first. After the first theme size change, OnSizeChanged
            // replaces this with its own 30-wide bonus.
            Width += 20;
        }
    }
}
