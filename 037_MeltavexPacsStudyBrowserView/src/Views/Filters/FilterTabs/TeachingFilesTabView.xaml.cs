/*
 * Builds the teaching-files filter tab. After its XAML loads, it hands itself and its
 * TeachingFilesFilter list to FilterMediator under NewTeachingFilesTabViewCreated.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs
{
    public partial class TeachingFilesTabView : UserControl
    {
        public TeachingFilesTabView()
        {
            InitializeComponent();

            // Placed after InitializeComponent so that TeachingFilesFilter is not null.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.NewTeachingFilesTabViewCreated, new FilterTabViewData() { FilterTabView = this,FilterListView = TeachingFilesFilter });
        }
    }
}
