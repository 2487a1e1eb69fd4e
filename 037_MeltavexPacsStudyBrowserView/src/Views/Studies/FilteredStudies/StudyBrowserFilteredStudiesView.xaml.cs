using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies;

namespace Meltavex.Pacs.StudyBrowserView.Views.Studies.FilteredStudies
{
    /// <summary>
    /// Interaction logic for StudyBrowserFilteredStudiesView.xaml
    /// </summary>
    public partial class StudyBrowserFilteredStudiesView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StudyBrowserFilteredStudiesView"/> class.
        /// </summary>
        public StudyBrowserFilteredStudiesView()
        {
            // The named elements used below are null until InitializeComponent has run.
            InitializeComponent();

            WaitAdorner.SetControlInfo("Filtered Studies View");

			// The grid's own view model is handed over, and the lines below dereference it, so the
			// grid must have its DataContext once InitializeComponent returns.
			DataContext = new StudyBrowserFilteredStudiesViewModel {StudiesGridViewModel = FilteredStudiesGrid.DataContext as PatientStudyGridViewModel,};

            var viewModel = DataContext as FilteredStudiesBaseViewModel;

            if (viewModel != null)
            {
                viewModel.StudiesGridViewModel.DataGridType = DataGridTypeEnum.FilteredStudiesGrid; 
                viewModel.StudiesGridViewModel.StudyGrid.GenerateContextMenu();
            }

            // message containing the studies operation selected for this view
            InternalMediator.Instance.Register(InternalMessages.ProcessSelectedStudies, ProcessStudies);

			// show the wait adorner while studies are being queried
            FilterMediator.Instance.Register(FilterMessages.QueryingStudies, OnQueryStudies);
            
            // message from the external source mediator when new list of studies for FilteredViewModel
            //   Basically, the UpdatedQueryResults will take all the records in the collection and update
            //   the results (eg.  remove any that have been exported, and add any new ones), but maintaining
            //   the original sort order by the user, and refreshing the view
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.UpdatedQueryResultsReceived, OnQueryResultsReceived);
            
            // similar to above, but caused a complete reload of the datagrid.  This should normally only happen
            // when a WorkList is selected.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NewQueryResultsReceived, OnQueryResultsReceived);
        }

        private void OnQueryStudies(object obj)
        {
            // 30000 ms is thirty seconds; either query results message hides it sooner.
            WaitAdorner.Show(30000);
        }

        /// <summary>
        /// Shared by UpdatedQueryResultsReceived and NewQueryResultsReceived; the payload is
        /// ignored.
        /// </summary>
        private void OnQueryResultsReceived(object obj)
        {
            WaitAdorner.Hide();
        }


		/// <summary>
		/// Receives every ProcessSelectedStudies operation and acts only on those whose ViewContext
		/// is FilteredStudiesGrid; select all stays local to the grid.
		/// </summary>
		private void ProcessStudies(object obj)
		{
			if (!(obj is SelectedStudiesOperation)) return;

			var operation = obj as SelectedStudiesOperation;

			if (operation.ViewContext != DataGridTypeEnum.FilteredStudiesGrid) return;

			if (operation.Operation == "StudyBrowser_SelectAll")
			{
				FilteredStudiesGrid.StudiesGrid.SelectAll();
			}
			else
			{
				ForwardSelectedStudies(operation);
			}
		}

		/// <summary>
		/// ClearWorklist sends every study in the view model, not just the selection. Other
		/// operations send the selected BrowserStudyModel rows, an empty list when nothing is
		/// selected. Without a view model, ClearWorklist leaves SelectedStudies as the sender set
		/// it.
		/// </summary>
		private void ForwardSelectedStudies(SelectedStudiesOperation operation)
        {
            var viewModel = DataContext as FilteredStudiesBaseViewModel;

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
				if(operation.SelectedStudies==null)
				operation.SelectedStudies =
					FilteredStudiesGrid.StudiesGrid.SelectedItems.OfType<BrowserStudyModel>()
						.Select(selectedItem => selectedItem)
						.ToList();
            }

			// forward the message on to the main viewmodel
			if (operation is SelectedStudiesSeriesOperation)
			{
				// Series operations stay inside the study browser; all others leave through the
				// outgoing mediator.
				InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedSeries, operation);
			}
			else
			{
				StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesOperationMenuCommandSelected, operation);
			}
        }

        private void FilteredStudiesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks on a data grid cell raise the message and are marked handled.
            if (DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                InternalMediator.Instance.NotifyColleagues(InternalMessages.FilteredStudiesDoubleClicked, null);
                e.Handled = true;
            }
        }

		/// <summary>
		/// Reconfigures the context menu built in the constructor; does nothing when DataContext is
		/// not a FilteredStudiesBaseViewModel.
		/// </summary>
		public void SetupForUseInFileExplorer()
		{
			// Setup proper context menu for FilteredStudies
            if (DataContext is FilteredStudiesBaseViewModel viewModel)
            {
                viewModel.StudiesGridViewModel.StudyGrid.SetupForUseInFileExplorer();
            }
        }
    }
}
