using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterSubElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using System.Windows.Automation;
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterLists
{
    /// <summary>
    /// Interaction logic for FilterListView.xaml
    /// Usercontrol that displays the user interface for a filter tab
    /// Primarily this is defined layout logic that allows FilterGroup, FilterText and FilterStringList items to all be displayed
    /// in a uniform manner depending on the type of filter that is assigned to the filter tab with the exception that the BirthDate 
    /// and AssignedTo filter types are always present in the filter lists when available
    /// </summary>
    public partial class FilterListView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Constructor, setup components
        /// </summary>
        public FilterListView()
        {
            InitializeComponent();
        }

        #endregion Constructors


        #region Event Handlers

        /// <summary>
        /// Update the sender with our new size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterWrapPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var viewModel = DataContext as FilterListViewModel;
            // Custom tabs never report their height; only other tab types drive the shared filter
            // height.
            if (viewModel != null && viewModel.ListTabType != FilterTabType.CustomTab)
            {
                // Fires on every size change of the wrap panel, including reflows after a width
                // change. The reported value is the panel height plus 90, so a panel 160 high
                // reports 250.
                FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterHeightChanged, 
                                                            FilterWrapPanel.ActualHeight + 90);
            }
        }

        #endregion Event Handlers


        #region Public Methods
        /// <summary>
        /// This method sets the automation ids on the filter elements to make them easier to find in the visual tree.
        /// The unique prefix will be part of the value of the automation id.
        /// </summary>
        /// <param name="uniquePrefix">The prefix to use in the automation id value.</param>
        public void SetupAutomationIds(string uniquePrefix)
        {
            // Only direct children of the wrap panel are visited, in XAML order. Children of any
            // other type get no automation id.
            foreach (var child in FilterWrapPanel.Children)
            {
                var filterGroupView = child as FilterGroupView;
                if (filterGroupView != null)
                {
                    // The id is built from prefix, element name and suffix, so prefix "Tab1" on
                    // Modalities gives "Tab1ModalitiesComboBox". Group and string-list filters
                    // both use the ComboBox suffix.
                    var automationId = string.Format(@"{0}{1}ComboBox", uniquePrefix, filterGroupView.Name);
                    filterGroupView.MultiFilterCombo.SetValue(AutomationProperties.AutomationIdProperty, automationId);
                    // Each child matches at most one kind, so the remaining casts are skipped.
                    continue;
                }
                var filterListView = child as FilterStringListView;
                if (filterListView != null)
                {
                    var automationId = string.Format(@"{0}{1}ComboBox", uniquePrefix, filterListView.Name);
                    filterListView.StringListCombo.SetValue(AutomationProperties.AutomationIdProperty, automationId);
                    continue;
                }
                var filterTextView = child as FilterTextView;
                if (filterTextView != null)
                {
                    // Text filters get the TextBox suffix, so "Tab1LastNameTextBox".
                    var automationId = string.Format(@"{0}{1}TextBox", uniquePrefix, filterTextView.Name);
                    filterTextView.FilterTextBox.SetValue(AutomationProperties.AutomationIdProperty, automationId);
                }
            }
        }
        #endregion Public Methods
    }
}
