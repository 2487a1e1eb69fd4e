/*
 * Code-behind for the patient-history dialog's related-studies panel: it builds its view model,
 * subscribes to patient-history messages under the creation context, and turns them into grid
 * selection, wait indicators and outgoing study commands. Study searches show the large
 * WaitAdorner until related results or a retriever error arrive. Extended-history retrieval hides
 * the icon behind SmallWaitAdorner and restores it once no more results are pending. All
 * subscriptions stay live until an UnRegisterMessages message for this context removes them.
 */
using Meltavex.WPFCommon.WaitAdorner;

namespace Meltavex.Pacs.StudyBrowserView.Views.Studies
{
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Meltavex.PACS.Services;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
    using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
    using Meltavex.Pacs.StudyBrowserView.Models.Studies;
    using Meltavex.Pacs.StudyBrowserView.ViewModels;
    using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
    using Meltavex.Shared.Messaging;

    public partial class PatientHistoryDialogRelatedStudiesView : UserControl
    {
        /// <summary>
        /// Read once before InitializeComponent and used as the key for every registration,
        /// unregistration and notification, so only messages for this dialog instance reach these
        /// handlers.
        /// </summary>
        private readonly int _context;
        /// <summary>
        /// Timeout passed to each SmallWaitAdorner.Show call; the large WaitAdorner gets 30000
        /// instead.
        /// </summary>
        private const int AdornerTimeout = 8000;

        public PatientHistoryDialogRelatedStudiesView()
        {
            _context = CreationContext.Value;

            // The named grid exists only after InitializeComponent, so its DataContext can be
            // handed to the view model here; the 'as' cast leaves StudiesGrid null if that context
            // is not a PatientStudyGridViewModel.
            InitializeComponent();
            WaitAdorner.SetControlInfo("Patient History Dialog");
            var patientHistoryDialogRelatedStudiesViewModel = new PatientHistoryDialogRelatedStudiesViewModel
                {
                    StudiesGrid = PatientHistoryStudiesGrid.DataContext as PatientStudyGridViewModel
                };

            DataContext = patientHistoryDialogRelatedStudiesViewModel;
            patientHistoryDialogRelatedStudiesViewModel.SetStudiesGridType(DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid);
            // Each registration here has a matching Unregister in OnUnregisterMessages; adding one
            // without the other leaves a handler attached after the dialog ends.
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.ProcessSelectedStudies, _context, ProcessStudies);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.RelatedStudiesAvailable, _context, OnRelatedStudiesAvailable);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.RelatedStudiesRetrieverError, _context, OnRelatedStudiesAvailable);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.UnRegisterMessages, _context, OnUnregisterMessages);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.FindRelatedStudies, _context, OnFindRelatedStudies);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.RetrieveExtendedPatientHistory, _context, OnRetrieveExtendedPatientHistory);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, _context, OnExtendedResultsAvailable);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.ExtendedPatientHistoryRetrieverError, _context, OnExtendedResultsAvailable);
        }

        /// <summary>
        /// Removes all eight subscriptions made in the constructor, keyed by this instance's
        /// _context rather than the context carried in the message.
        /// </summary>
        private void OnUnregisterMessages(object obj)
        {
            var context = (int)obj;

            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.ProcessSelectedStudies, _context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.RelatedStudiesAvailable, _context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.RelatedStudiesRetrieverError, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.FindRelatedStudies, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.RetrieveExtendedPatientHistory, _context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, _context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.ExtendedPatientHistoryRetrieverError, _context);
        }

        /// <summary>
        /// Starts the extended-history wait only when DataContext is a
        /// StudyBrowserRelatedStudiesViewModel; otherwise the message is ignored.
        /// </summary>
        private void OnRetrieveExtendedPatientHistory(object obj)
        {
            var studyBrowserRelatedStudiesViewModel = DataContext as StudyBrowserRelatedStudiesViewModel;
            if (studyBrowserRelatedStudiesViewModel != null)
            {
                SwitchDisplayToSmallAdorner(studyBrowserRelatedStudiesViewModel);
            }
        }

        /// <summary>
        /// Handles both results and retriever errors. A results payload with
        /// MoreResultsStillPending calls Show again to keep the small adorner up for another 8000,
        /// and a final payload restores the icon. Any other payload, such as an error, hides the
        /// adorner and restores the icon when the model is available.
        /// </summary>
        private void OnExtendedResultsAvailable(object obj)
        {
            var studyBrowserRelatedStudiesViewModel = DataContext as StudyBrowserRelatedStudiesViewModel;
            var extendedRelatedStudiesResults = obj as ExtendedRelatedStudiesResults;
            if (extendedRelatedStudiesResults != null && studyBrowserRelatedStudiesViewModel != null)
            {
                if (extendedRelatedStudiesResults.MoreResultsStillPending)
                {
                    SmallWaitAdorner.Show(AdornerTimeout);
                }
                else
                {
                    SwitchDisplayToIcon(studyBrowserRelatedStudiesViewModel);
                }
            }
            else
            {
                SmallWaitAdorner.Hide();
                if (studyBrowserRelatedStudiesViewModel != null)
                    SwitchDisplayToIcon(studyBrowserRelatedStudiesViewModel);
            }
        }

        /// <summary>
        /// Icon and small adorner are swapped together so only one is visible at a time;
        /// SwitchDisplayToIcon reverses both steps.
        /// </summary>
        private void SwitchDisplayToSmallAdorner(StudyBrowserRelatedStudiesViewModel model)
        {
            model.IconVisible = false;
            SmallWaitAdorner.Show(AdornerTimeout);
        }

        private void SwitchDisplayToIcon(StudyBrowserRelatedStudiesViewModel model)
        {
            SmallWaitAdorner.Hide();
            model.IconVisible = true;
        }

        /// <summary>
        /// Registered for RelatedStudiesRetrieverError as well, so a failed search ends the wait
        /// the same way a successful one does.
        /// </summary>
        private void OnRelatedStudiesAvailable(object obj)
        {
            WaitAdorner.Hide();
        }

        private void OnFindRelatedStudies(object obj)
        {
            // Besides the registration key, the payload's own Context must equal _context before
            // the 30000 wait is shown.
            var relatedStudyData = obj as RelatedStudyData;
            if (relatedStudyData != null &&
                relatedStudyData.Context == _context)
            {
                WaitAdorner.Show(30000);
            }
        }

        private void ProcessStudies(object obj)
        {
            // Payloads that are not a SelectedStudiesOperation are ignored.
            if (obj is SelectedStudiesOperation)
            {
                var operation = obj as SelectedStudiesOperation;
                // Select-all is handled locally on the grid and is not forwarded.
                if (operation.Operation == "StudyBrowser_SelectAll")
                    PatientHistoryStudiesGrid.StudiesGrid.SelectAll();
                else
                    ForwardSelectedStudies(operation);
                // Runs after ForwardSelectedStudies, which has already replaced SelectedStudies,
                // so for an open this tests the rows taken from the grid; StudyOpened is raised
                // only when at least one study was opened.
                if (operation.SelectedStudies != null && operation.SelectedStudies.Any() && operation.Operation == "StudyBrowser_Open")
                {
                    PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.StudyOpened, _context, null);
                }
            }
        }

        /// <summary>
        /// Fills the operation's SelectedStudies before publishing it on the study-browser outgoing
        /// mediator, which is not context-keyed.
        /// </summary>
        private void ForwardSelectedStudies(SelectedStudiesOperation operation)
        {
            var studyBrowserRelatedStudiesViewModel = DataContext as StudyBrowserRelatedStudiesViewModel;
            if (operation.Operation == "StudyBrowser_ClearWorklist")
            {
                // Clear-worklist acts on every study in the model, not the grid selection; if
                // DataContext is not that model type the incoming list is kept.
                if (studyBrowserRelatedStudiesViewModel != null)
                    operation.SelectedStudies = studyBrowserRelatedStudiesViewModel.Studies;
            }
            else
            {
                // For all other operations the incoming list is discarded and rebuilt from the
                // grid's current selection; OfType drops any selected row that is not a
                // BrowserStudyModel.
                operation.SelectedStudies = null;

                if (operation.SelectedStudies == null)
                    operation.SelectedStudies = PatientHistoryStudiesGrid.StudiesGrid.SelectedItems.OfType<BrowserStudyModel>()
                        .Select(selectedItem => selectedItem).ToList();
            }

            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesOperationMenuCommandSelected, operation);
        }
        private void PatientHistoryStudiesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks on a data cell count, so headers or empty space do not open
            // studies; marking it handled stops the event routing further.
            if (DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.PatientHistoryDoubleClicked, _context, null);
                e.Handled = true;
            }
        }

        private void PatientHistoryGroupByComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo item's Tag is sent as the payload, so each item's Tag defines the grouping
            // colleagues receive.
            System.Windows.Controls.ComboBoxItem selected = PatientHistoryGroupByCombo.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (selected != null)
            {
                PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.PatientHistoryGroupByChanged, _context, selected.Tag);
            }
        }

        /// <summary>
        /// Selects the first item whose Tag equals the given relationship; WPF raises
        /// SelectionChanged when this changes the selection, which broadcasts
        /// PatientHistoryGroupByChanged. With no match the current selection stays.
        /// </summary>
        public void SetGroupByRelationship(StudyRelationship groupByStudyRelationship)
        {
            foreach (System.Windows.Controls.ComboBoxItem x in PatientHistoryGroupByCombo.Items)
            {
                if (x.Tag is StudyRelationship && (StudyRelationship)x.Tag == groupByStudyRelationship)
                {
                    PatientHistoryGroupByCombo.SelectedItem = x;
                    return;
                }
            }
        }

        /// <summary>
        /// Unboxing requires the selected Tag to hold a StudyRelationship; with nothing selected
        /// the enum's default value is returned.
        /// </summary>
        public StudyRelationship GetGroupByRelationship()
        {
            System.Windows.Controls.ComboBoxItem selected = PatientHistoryGroupByCombo.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (selected != null)
            {
                return (StudyRelationship)selected.Tag;
            }
            return default(StudyRelationship);
        }

    }
}
