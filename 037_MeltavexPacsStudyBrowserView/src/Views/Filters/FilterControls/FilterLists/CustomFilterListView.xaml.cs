using System.Windows.Controls;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Views.Filters.MainFilterView;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterLists
{
    /// <summary>
    /// Interaction logic for CustomFilterListView.xaml
    /// UserControl showing a filter list used only by the custom filter tabs
    /// </summary>
    public partial class CustomFilterListView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Constructor, setup components
        /// </summary>
        public CustomFilterListView()
        {
            InitializeComponent();
            if (!StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                // Must follow InitializeComponent, since CustomFilterList and its context menu
                // exist only after it. The name matches the PreliminaryReadResult element in
                // FilterListView.
                FilterView.HideContextMenuItem(CustomFilterList.ContextMenu, "PreliminaryReadResult");
            }
        }


        #endregion


        #region UI Event Handlers

        /// <summary>
        /// Handle the setup of automation ids when the new datacontext is applied
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomFilterListViewOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, including null, is ignored.
            var customFilter = DataContext as CustomQueryItem;
            if (customFilter != null)
            {
                // With a null or empty prefix the automation ids are left as they were.
                if (!string.IsNullOrEmpty(customFilter.AutomationPrefix))
                {
                    CustomFilterList.SetupAutomationIds(customFilter.AutomationPrefix);
                }
            }
        }

        #endregion UI Event Handlers
    }
}
