using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterTabs
{
    public partial class CustomQueryTabView : UserControl
    {
        private static int _instanceCount;

        private readonly int _instanceNum;

        public CustomQueryTabView()
        {
            InitializeComponent();

            FilterMediator.Instance.NotifyColleagues(FilterMessages.NewCustomQueryTabViewCreated, this);

            // Numbers run 0, 1, 2, … across all instances in construction order and are never
            // reused.
            _instanceNum = _instanceCount++;

        }

        //set AutomationProperties for the new worklist tab
        //having the instance number as part of the AutomationID
        //allows us to recognize which worklist are which
        //should we decide to add other worklists in the future the
        //instance number will make automated ui testing easier to write
        private void CustomFilterListViewOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every DataContext change but always yields the same ID for this instance.
            WorklistName.SetValue(AutomationProperties.AutomationIdProperty, string.Format("WorklistNameTextBox{0}", _instanceNum));
        }

    }
}
