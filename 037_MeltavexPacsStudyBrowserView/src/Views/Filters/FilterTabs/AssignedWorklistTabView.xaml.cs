/*
 * Builds the assigned-worklist filter tab. Once its XAML has loaded, it passes itself and its
 * AssignedWorklistFilter list to FilterMediator as a NewAssignedWorklistTabViewCreated message.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs
{
    public partial class AssignedWorklistTabView : UserControl
    {
        public AssignedWorklistTabView()
        {
            InitializeComponent();

            // Must come after InitializeComponent, which creates AssignedWorklistFilter.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.NewAssignedWorklistTabViewCreated, new FilterTabViewData() { FilterTabView = this, FilterListView = AssignedWorklistFilter });

        }
    }
}
