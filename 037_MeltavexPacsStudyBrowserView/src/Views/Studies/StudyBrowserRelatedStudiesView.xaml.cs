using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Views.Studies
{
    /// <summary>
    /// Interaction logic for StudyBrowserRelatedStudiesView.xaml
    /// </summary>
    public partial class StudyBrowserRelatedStudiesView : UserControl
    {
		/// <summary>
		/// Used only for the small adorner; the main adorner is shown with 30000 ms in
		/// OnFilteredStudySelected.
		/// </summary>
		private const int AdornerTimeout = 8000;   // ms

		/// <summary>
        /// Initializes a new instance of the <see cref="StudyBrowserRelatedStudiesView"/> class.
        /// </summary>
        public StudyBrowserRelatedStudiesView()
        {
            // The named elements used below (WaitAdorner, PatientHistoryStudiesGrid,
            // SmallWaitAdorner) are null until InitializeComponent has run.
            InitializeComponent();

	        WaitAdorner.SetControlInfo("Related Studies View");

			// Get the studies grid so we can pass it along to the view model
			DataContext = new StudyBrowserRelatedStudiesViewModel {StudiesGrid = PatientHistoryStudiesGrid.DataContext as PatientStudyGridViewModel};
	        ((StudyBrowserRelatedStudiesViewModel) DataContext).SetStudiesGridType(DataGridTypeEnum.StudyBrowserRelatedStudiesGrid);

			// message containing the studies operation selected for this view
	        InternalMediator.Instance.Register(InternalMessages.ProcessSelectedStudies, ProcessStudies);

			// message from Filtered Studies view
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, OnFilteredStudySelected);

			// message from the external source mediator when related studies have all been received
	        StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.RelatedStudiesAvailable, OnRelatedStudiesAvailable);

			//When retrieving the related studies fails, hide the adorner as well
	        StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.RelatedStudiesRetrieverError, OnRelatedStudiesAvailable);

			//When Extended results come in, use this to decide the state of the Large or small adorner
	        StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, OnExtendedResultsAvailable);

			//When extended results errors, hide the small adorner and show the Extend button again
	        StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ExtendedPatientHistoryRetrieverError, OnExtendedResultsAvailable);

			//When the extended patient history is requested, switch to the small adorner
	        StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RetrieveExtendedPatientHistory, OnRetrieveExtendedPatientHistory);
        }

		/// <summary>
		/// Sent when extended history is requested, so the icon is swapped for the small adorner
		/// until OnExtendedResultsAvailable runs.
		/// </summary>
		private void OnRetrieveExtendedPatientHistory(object obj)
		{
            if (!(DataContext is StudyBrowserRelatedStudiesViewModel vm)) return;
			SwitchDisplayToSmallAdorner(vm);
		}

		/// <summary>
		/// Handles both extended results and extended retriever errors. A payload that is not
		/// ExtendedRelatedStudiesResults, such as an error, hides the small adorner and restores
		/// the icon.
		/// </summary>
		private void OnExtendedResultsAvailable(object obj)
		{
            var vm = DataContext as StudyBrowserRelatedStudiesViewModel;
			var results = obj as Messages.MessageDataTypes.Studies.ExtendedRelatedStudiesResults;
            if (results != null && vm != null)
	        {
                // While more results are pending, Show is called again with the same timeout and
                // the icon stays hidden; the final batch restores the icon.
                if (results.MoreResultsStillPending)
                {
                    SmallWaitAdorner.Show(AdornerTimeout);
                }
                else
                {
                    SwitchDisplayToIcon(vm);
                }
	        }
            else
            {
                SmallWaitAdorner.Hide();
                SwitchDisplayToIcon(vm);
            }
		}
		private void SwitchDisplayToSmallAdorner(StudyBrowserRelatedStudiesViewModel model)
		{
			model.IconVisible = false;      //This turns off the DashLogo "Still working" Icon
			SmallWaitAdorner.Show(AdornerTimeout);
		}
        private void SwitchDisplayToIcon(StudyBrowserRelatedStudiesViewModel model)
        {
            SmallWaitAdorner.Hide();
            model.IconVisible = true;
        }
		/// <summary>
		/// Registered for both RelatedStudiesAvailable and RelatedStudiesRetrieverError, so the
		/// main adorner is hidden on success or failure; the payload is ignored.
		/// </summary>
		private void OnRelatedStudiesAvailable(object obj)
		{
			WaitAdorner.Hide();
		}

		private void OnFilteredStudySelected(object obj)
		{
			// A null payload leaves the adorner as it is; a selection shows it for up to 30000 ms
			// until related studies or an error arrive.
			if(obj!=null) WaitAdorner.Show(30000);
		}

		/// <summary>
		/// Every view registered for ProcessSelectedStudies receives each operation, so the
		/// ViewContext check keeps this view to operations for the related studies grid.
		/// </summary>
		private void ProcessStudies(object obj)
		{
			if (!(obj is SelectedStudiesOperation)) return;

			var operation = obj as SelectedStudiesOperation;

			if (operation.ViewContext != DataGridTypeEnum.StudyBrowserRelatedStudiesGrid) return;

			// Select all is done locally on the grid and is not forwarded.
			if (operation.Operation == "StudyBrowser_SelectAll")
			{
				PatientHistoryStudiesGrid.StudiesGrid.SelectAll();
			}
			else
			{
				ForwardSelectedStudies(operation);
			}
		}

		/// <summary>
		/// ClearWorklist sends every study in the view model. Other operations send the selected
		/// BrowserStudyModel rows, an empty list when nothing is selected. Without a view model,
		/// ClearWorklist leaves SelectedStudies as the sender set it.
		/// </summary>
		private void ForwardSelectedStudies(SelectedStudiesOperation operation)
		{
			var viewModel = DataContext as StudyBrowserRelatedStudiesViewModel;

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
						PatientHistoryStudiesGrid.StudiesGrid.SelectedItems.OfType<BrowserStudyModel>()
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


		private void PatientHistoryStudiesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
	    {
            // Only double-clicks on a data grid cell raise the message and are marked handled;
            // others pass on unchanged.
            if (DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                InternalMediator.Instance.NotifyColleagues(InternalMessages.PatientHistoryDoubleClicked, null);
                e.Handled = true;
            }
        }
    }
}
