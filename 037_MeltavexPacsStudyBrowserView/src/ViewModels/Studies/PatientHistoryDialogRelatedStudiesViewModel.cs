/*
 * Serves as the related-studies view model for one patient history dialog instance: the
 * constructor reads CreationContext.Value and then registers or sends every mediator message under
 * that context, so messages for other dialogs do not reach this instance. When the primary study
 * arrives it is stored, the list is reset, the selection is announced, and a RelatedStudyData
 * request is sent whose callbacks post the results or errors back to the incoming mediator under
 * the same context. The extended history request follows the same pattern once a primary study is
 * known. An UnRegisterMessages message removes the registrations.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.PatientHistoryView;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies
{
    public class PatientHistoryDialogRelatedStudiesViewModel : RelatedStudiesBaseViewModel, IExtendedRelatedStudiesRequester
    {
        /// <summary>
        /// Captured once at construction; it keys both the registrations and the outgoing requests
        /// to this dialog instance.
        /// </summary>
        private readonly int _context;
        /// <summary>
        /// Stays null until the first primary study arrives, which keeps CanExecute false.
        /// </summary>
        private BrowserStudyModel _primaryStudy;

        public PatientHistoryDialogViewToolbarCommand PatientHistoryViewToolbarCommand { get; set; }
        public PatientHistoryDialogSelectAllStudiesCommand PatientHistoryDialogSelectAllStudiesCommand { get; set; }

        public PatientHistoryDialogRelatedStudiesViewModel()
        {
            // CreationContext.Value has to be set before this constructor runs, because everything
            // below depends on it.
            _context = CreationContext.Value;

            PatientHistoryViewToolbarCommand = new PatientHistoryDialogViewToolbarCommand(_context);
            PatientHistoryDialogSelectAllStudiesCommand = new PatientHistoryDialogSelectAllStudiesCommand(_context);

            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.RelatedStudiesAvailable, _context, OnRelatedStudiesAvailable);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, _context, OnExtendedResultsAvailable);

            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.PrimaryStudyAvailable, _context, RequestRelatedStudies);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.UnRegisterMessages, _context, OnUnregisterMessages);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.RetrieveExtendedPatientHistory, _context, ClearExtendedPatientHistory);
        }

        /// <summary>
        /// The payload is cast straight to int, so this message must carry the dialog's context
        /// number, and any other payload throws.
        /// </summary>
        private void OnUnregisterMessages(object obj)
        {
            int context = (int)obj;
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.RelatedStudiesAvailable, context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, _context);

            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.PrimaryStudyAvailable, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.RetrieveExtendedPatientHistory, _context);
        }

        /// <summary>
        /// Payloads that are not a BrowserStudyModel are ignored, and the previous primary study
        /// and list are kept.
        /// </summary>
        private void RequestRelatedStudies(object obj)
        {
            var primaryStudy = obj as BrowserStudyModel;
            if (primaryStudy != null)
            {
                _primaryStudy = primaryStudy;
                SaveSelectedStudyAndClearStudyList(obj);
                StudiesGrid.PrimaryStudy = primaryStudy;

                PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.StudySelected, _context, primaryStudy);

                // The callbacks post back under this dialog's context, so results or errors from
                // the retriever return only to the matching instance.
                RelatedStudyData relatedStudies = new RelatedStudyData
                {
                    Context = _context,
                    Study = primaryStudy,
                    SendResults = results => PatientHistoryIncomingMediator.Instance.NotifyColleagues(PatientHistoryIncomingMessages.RelatedStudiesAvailable, _context, results, true),
                    ErrorAction = exception => PatientHistoryIncomingMediator.Instance.NotifyColleagues(PatientHistoryIncomingMessages.RelatedStudiesRetrieverError, _context, exception, true),
                };
                // The same request object goes both outward and to internal listeners of this
                // context.
                PatientHistoryOutgoingMediator.Instance.NotifyColleagues(PatientHistoryOutgoingMessages.FindRelatedStudies, relatedStudies);
                PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.FindRelatedStudies, _context, relatedStudies);
            }
        }

        /// <summary>
        /// Extended history needs a primary study to search from, so the request is allowed only
        /// after RequestRelatedStudies has stored one.
        /// </summary>
        public bool CanExecute()
        {
            return _primaryStudy != null;
        }

        /// <summary>
        /// Results come back as ExtendedPatientHistoryQueryResultsAvailable, which the constructor
        /// routes to OnExtendedResultsAvailable rather than the ordinary related-studies handler.
        /// </summary>
        public void SendRelatedStudyDataRequest()
        {
            RelatedStudyData relatedStudies = new RelatedStudyData
            {
                Context = _context,
                Study = _primaryStudy,
                SendResults = results => PatientHistoryIncomingMediator.Instance.NotifyColleagues(PatientHistoryIncomingMessages.ExtendedPatientHistoryQueryResultsAvailable, _context, results, true),
                ErrorAction = exception => PatientHistoryIncomingMediator.Instance.NotifyColleagues(PatientHistoryIncomingMessages.ExtendedPatientHistoryRetrieverError, _context, exception, true),
            };
            PatientHistoryOutgoingMediator.Instance.NotifyColleagues(PatientHistoryOutgoingMessages.RetrieveExtendedPatientHistory, relatedStudies);
            // This internal message is also registered by this instance to
            // ClearExtendedPatientHistory, so sending it reaches that handler in this same view
            // model.
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.RetrieveExtendedPatientHistory, _context, relatedStudies);
        }
    }
}
