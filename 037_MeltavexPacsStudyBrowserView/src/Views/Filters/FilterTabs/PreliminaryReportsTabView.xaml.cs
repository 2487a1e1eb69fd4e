/*
 * Builds the preliminary-reports filter tab. After its XAML loads, it sends itself and its
 * PreliminaryReportsFilter list to FilterMediator under NewPreliminaryReportsTabViewCreated.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs
{
    public partial class PreliminaryReportsTabView : UserControl
    {
        public PreliminaryReportsTabView()
        {
            InitializeComponent();

            // Runs after InitializeComponent so that PreliminaryReportsFilter already exists.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.NewPreliminaryReportsTabViewCreated, new FilterTabViewData() { FilterTabView = this, FilterListView = PreliminaryReportsFilter });
        }
    }
}
