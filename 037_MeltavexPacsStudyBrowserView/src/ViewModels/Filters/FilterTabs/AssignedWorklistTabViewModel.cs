/*
 * Single-filter tab for the assigned worklist, shown through the AssignedWorklistTemplate.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;


namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public class AssignedWorklistTabViewModel : SingleFilterTab
    {
        public AssignedWorklistTabViewModel()
        {
            // Writing the field instead of Header avoids raising PropertyChanged and sending
            // FilterTabNameChanged during construction.
            _header = Strings.AssignedWorklist;
            TemplateName = "AssignedWorklistTemplate";
        }
    }
}
