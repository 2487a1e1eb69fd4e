/*
 * Code-behind for a study grid that shows file explorer query results and passes study operations
 * on. The constructor creates its view model around the embedded grid's view model, shares the
 * last filter view model with the Filters control, and subscribes to mediator messages. A querying
 * message shows the wait adorner and a study-data-available message hides it. Study operations
 * from the internal mediator are checked for their grid type, then either select every row or get
 * a study list filled in and are sent on.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Views.Studies.FilteredStudies
{
    /// <summary>
    /// Interaction logic for FileExplorerFilteredStudiesView.xaml
    /// </summary>
    public partial class FileExplorerFilteredStudiesView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileExplorerFilteredStudiesView"/> class.
        /// </summary>
        public FileExplorerFilteredStudiesView()
        {
            InitializeComponent();

	        WaitAdorner.SetControlInfo("Filtered Studies View");

			// InitializeComponent must run first, since the grid's DataContext supplies the view
			// model that is wrapped here.
			DataContext = new FileExplorerFilteredStudiesViewModel {StudiesGridViewModel = FilteredStudiesGrid.DataContext as PatientStudyGridViewModel};

			// The chained assignment stores one filter view model both on the view model's Filters
			// property and as the Filters control's DataContext, so both use the same object.
			Filters.DataContext = ((FileExplorerFilteredStudiesViewModel)DataContext).Filters = FileExplorerFilterViewModel.GetLastInstance();

	        var viewModel = DataContext as FileExplorerFilteredStudiesViewModel;

			if (viewModel != null)
			{
				// The grid type is set before the grid's context menu is generated.
				viewModel.StudiesGridViewModel.DataGridType = DataGridTypeEnum.FileExplorerStudiesGrid;
                viewModel.StudiesGridViewModel.StudyGrid.GenerateContextMenu();
			}

			// message containing the studies operation selected for this view
			InternalMediator.Instance.Register(InternalMessages.ProcessSelectedStudies, ProcessStudies);

            // The results of a file explorer query are published to this control
            //       rather than to the StudyBrowserFilteredStudiesView control.
            FilterMediator.Instance.Register(FilterMessages.QueryingStudies, OnQueryStudies);
            // This incoming message ends the wait shown by OnQueryStudies.
            FileExplorerIncomingMediator.Instance.Register(FileExplorerIncomingMessages.StudyDataAvailable, OnQueryResultsReceived);
		}

        private void OnQueryStudies(object obj)
        {
            WaitAdorner.Show(30000);
        }

        private void OnQueryResultsReceived(object obj)
        {
            WaitAdorner.Hide();
        }

        private void ProcessStudies(object obj)
        {
            if (!(obj is SelectedStudiesOperation)) return;

            var operation = obj as SelectedStudiesOperation;

            // Every view registered for ProcessSelectedStudies receives the same message, so
            // operations tagged for another grid type are ignored here.
            if (operation.ViewContext != DataGridTypeEnum.FilteredStudiesGrid) return;

            // Select-all only changes the grid's selection and forwards nothing.
            if (operation.Operation == "StudyBrowser_SelectAll")
            {
                FilteredStudiesGrid.StudiesGrid.SelectAll();
            }
            else
            {
                ForwardSelectedStudies(operation);
            }
        }

        private void ForwardSelectedStudies(SelectedStudiesOperation operation)
        {
            var viewModel = DataContext as FilteredStudiesBaseViewModel;

            // Clear-worklist sends the view model's whole Studies collection, not the selection,
            // and leaves SelectedStudies unchanged if DataContext is not a
            // FilteredStudiesBaseViewModel. Any other operation gets a new list of the selected
            // rows; rows that are not BrowserStudyModel are dropped by OfType, and an empty
            // selection gives an empty list.
            if (operation.Operation == "StudyBrowser_ClearWorklist")
            {
                if (viewModel != null)
                {
                    operation.SelectedStudies = viewModel.Studies;
                }
            }
            else
            {
                // at this time, no other messages are defined
                operation.SelectedStudies = null;

                // Loop through each item in the datagrid and add the item (should be castable to type
                //    BrowserStudyModel) to the list of selected studies
                if (operation.SelectedStudies == null)
                    operation.SelectedStudies =
                        FilteredStudiesGrid.StudiesGrid.SelectedItems.OfType<BrowserStudyModel>()
                            .Select(selectedItem => selectedItem)
                            .ToList();
            }

            // forward the message on to the main viewmodel
            if (operation is SelectedStudiesSeriesOperation)
            {
                // Series operations go back onto the internal mediator, while all other operations
                // leave through the outgoing mediator.
                InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedSeries, operation);
            }
            else
            {
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesOperationMenuCommandSelected, operation);
            }
        }

        private void FilteredStudiesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks whose original source passes ClickedOnDataGridCell are reported.
            // Marking them handled stops later handlers on the route from processing the click.
            if (DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                InternalMediator.Instance.NotifyColleagues(InternalMessages.FilteredStudiesDoubleClicked, null);
                e.Handled = true;
            }
        }

		public void SetupForUseInFileExplorer()
		{
			// Setup proper context menu for FilteredStudies
            if (DataContext is FilteredStudiesBaseViewModel viewModel)
            {
                // When DataContext is not a FilteredStudiesBaseViewModel this call is skipped and
                // the grid keeps its current setup.
                viewModel.StudiesGridViewModel.StudyGrid.SetupForUseInFileExplorer();
            }
        }
    }
}
