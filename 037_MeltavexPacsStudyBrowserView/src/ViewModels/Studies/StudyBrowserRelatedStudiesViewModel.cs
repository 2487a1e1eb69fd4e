/*
 * Patient-history panel for the study browser window, wiring the related-studies base class to
 * that window's mediators. The constructor routes incoming related and extended results,
 * preference loading, filter-list clears and filter selections to handlers, and also listens to
 * its own outgoing extended-history request so that broadcasting one clears earlier extended rows.
 * As an extended related-studies requester it reports whether a request is possible and builds one
 * whose callbacks send results back on the incoming mediator, where OnExtendedResultsAvailable
 * picks them up.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.PatientHistoryView;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies
{
    public class StudyBrowserRelatedStudiesViewModel : RelatedStudiesBaseViewModel, IExtendedRelatedStudiesRequester
    {
        #region Properties

        public PatientHistoryViewToolbarCommand PatientHistoryViewToolbarCommand
        {
            get; set; 
        }

        public PatientHistorySelectAllStudiesCommand PatientHistorySelectAllStudiesCommand
        {
            get; set;
        }

        #endregion
         
        public StudyBrowserRelatedStudiesViewModel()
        {
            PatientHistoryViewToolbarCommand =
                new PatientHistoryViewToolbarCommand(StudyBrowserTypes.StudyBrowsers.StudyBrowserViewWindow);
            PatientHistorySelectAllStudiesCommand = new PatientHistorySelectAllStudiesCommand();

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.RelatedStudiesAvailable,
                           OnRelatedStudiesAvailable);
            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, OnExtendedResultsAvailable);
            
            StudyBrowserIncomingMediator.Instance.Register(
             StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded, OnPreferencesLoaded);

            // Listening on the outgoing channel means each RetrieveExtendedPatientHistory
            // broadcast, including the one sent by SendRelatedStudyDataRequest, also strips
            // previous extended rows from the grid.
            StudyBrowserOutgoingMediator.Instance.Register(
                StudyBrowserOutgoingMessages.RetrieveExtendedPatientHistory, ClearExtendedPatientHistory);

            InternalMediator.Instance.Register(InternalMessages.FilteredStudiesCleared, ClearStudyList);
            // A new selection in the filter list goes through ResetHistoryList rather than plain
            // ClearStudyList.
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, ResetHistoryList);
        }

        /// <summary>
        /// The saved selection is dropped after the clear, so a study chosen for the previous
        /// patient is not reselected when the new patient's results arrive.
        /// </summary>
        private void ResetHistoryList(object obj)
        {
            SaveSelectedStudyAndClearStudyList(obj);
            PreviouslySelectedStudy = null;
        }

        private void OnPreferencesLoaded(object obj)
        {
            // Any other payload is ignored; a matching one applies the patient-history grid layout
            // and its first and second sort priorities.
            var studyBrowserViewPreferences = obj as Messages.MessageDataTypes.Views.StudyBrowserViewPreferences;
            if (studyBrowserViewPreferences != null)
            {
                StudiesGrid.StudyGrid.UpdateGridLayout(studyBrowserViewPreferences.GridPreferences.PatientHistoryGridLayout);
                StudiesGrid.UpdateSortPriorityFromPreferences(studyBrowserViewPreferences.GridPreferences.PatientHistoryFirstPriority,
                    studyBrowserViewPreferences.GridPreferences.PatientHistorySecondPriority);
            }

            
        }

        #region Public methods

        public bool CanExecute()
        {
            // A request is only possible once a filtered study has been selected, because that
            // study is the one sent.
            return SelectedFilteredStudy != null;
        }

        public void SendRelatedStudyDataRequest()
        {
            // Results come back through SendResults as
            // ExtendedPatientHistoryQueryResultsAvailable, which the constructor routes to
            // OnExtendedResultsAvailable; errors are rebroadcast as
            // ExtendedPatientHistoryRetrieverError, a message this class does not register for.
            var relatedStudyDataRequest = new RelatedStudyData
            {
                Context = StudyBrowserTypes.StudyBrowsers.StudyBrowserViewWindow,
                Study = SelectedFilteredStudy,
                SendResults =
                    (results => StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                        StudyBrowserIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, results)),
                ErrorAction =
                    (exception =>
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                            StudyBrowserIncomingMessages.ExtendedPatientHistoryRetrieverError, exception))
            };

            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(
                StudyBrowserOutgoingMessages.RetrieveExtendedPatientHistory, relatedStudyDataRequest);
        }

        #endregion


    }
}
