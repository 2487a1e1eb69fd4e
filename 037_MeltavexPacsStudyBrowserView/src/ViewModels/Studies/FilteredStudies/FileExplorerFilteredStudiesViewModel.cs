/*
 * Keeps the file-explorer list of filtered studies up to date by running a new study query
 * whenever the filter reports a changed study count. The query request carries the current filter
 * values, a study limit and two callbacks that rebroadcast results or errors on the incoming
 * file-explorer mediator. This class listens for the result message itself and replaces its
 * Studies contents. Both subscriptions are made in the constructor, so Filters must be assigned
 * before the first filter message arrives, because every query reads it.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.FilteredStudies
{

    public class FileExplorerFilteredStudiesViewModel : FilteredStudiesBaseViewModel, IFilterControl
    {
        public FileExplorerFilterViewModel Filters { get; set; }

        private readonly FilterEventManager _filterEventManager;

        public FileExplorerFilteredStudiesViewModel()
        {
            _filterEventManager = new FilterEventManager(this);
            // MaxStudies is held as a string and turned into a number with int.Parse for each
            // request, so "350" becomes a limit of 350.
            MaxStudies = "350";
            RegisterForMessages();
        }

        private void RegisterForMessages()
        {
            FileExplorerIncomingMediator.Instance.Register(
                FileExplorerIncomingMessages.StudyDataAvailable, OnStudyDataAvailable);
            FilterMediator.Instance.Register(
            FilterMessages.FilteredStudiesCountChanged, UpdateStudiesFromQuery);
        }
        
        /// <summary>
        /// The message payload is ignored; every call builds a fresh request from the current
        /// filter state.
        /// </summary>
        public void UpdateStudiesFromQuery(object obj)
        {
            var studyDataRequest = new PatientStudyData
            {
                Filter = Filters.GetFilterValues(),
                MaxStudies = int.Parse(this.MaxStudies),
                SendResults =
                    (results => FileExplorerIncomingMediator.Instance.NotifyColleagues(
                        FileExplorerIncomingMessages.StudyDataAvailable, results)),
                ErrorAction =
                    (exception => FileExplorerIncomingMediator.Instance.NotifyColleagues(
                        FileExplorerIncomingMessages.ErrorExceptionReceived, exception))
            };


            // Listeners on the filter mediator are told a query is under way before the request
            // goes out; this message carries no payload.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryingStudies, null);
            FileExplorerOutgoingMediator.Instance.NotifyColleagues(
                FileExplorerOutgoingMessages.QueryStudies, studyDataRequest);
        }

        private void OnStudyDataAvailable(object obj)
        {
            // Any payload other than a List<BrowserStudyModel>, including null, leaves Studies
            // unchanged, while an empty list clears it.
            var studyResults = obj as List<BrowserStudyModel>;
            if (studyResults != null)
            {
                // The collection is cleared and refilled in place rather than replaced, so
                // anything bound to Studies keeps the same instance.
                this.Studies.Clear();
                foreach (var study in studyResults)
                {
                    this.Studies.Add(study);
                }
            }
        }
    }
}
