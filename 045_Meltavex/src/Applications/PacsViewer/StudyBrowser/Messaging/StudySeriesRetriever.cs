/*
 * Answers series-list requests, from the study browser's series and HL7 messages and from patient
 * history, by reading the study's series on a pool task and handing BrowserSeriesModel items to
 * the request's SendResults callback. A result is dropped when a newer request for the same
 * context has since been registered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using App = Meltavex.Pacs.PacsViewer.App;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    public static class StudySeriesRetriever
    {
        /// <summary>
        /// Shared by all three registered messages; BrowserStudyModel requests all use context 1.
        /// </summary>
        private static readonly RetrieverLocking _LockQueue = new RetrieverLocking();

        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestSeriesForStudy, OnSelectedStudyChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestHL7ForStudy, OnSelectedStudyChanged);

            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.RequestSeriesForStudy, OnSelectedStudyChanged);
        }

        /// <summary>
        /// Requests whose data source is missing or has no PatientData are dropped here, with no
        /// request ID, no task and no callback.
        /// </summary>
        private static void OnSelectedStudyChanged(object obj)
        {
            var relatedStudyData = obj as RelatedStudyData;

            if (obj is BrowserStudyModel study)
            {
                // ErrorAction is set here, so failures for BrowserStudyModel requests are shown
                // through SendErrorMessage.
                relatedStudyData = new RelatedStudyData
                {
                    Context = 1,
                    Study = study,
                    SendResults = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudySeriesAvailable, results); },
                    ErrorAction = excpetion => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SendErrorMessage, excpetion); }
                };
            }
            if (relatedStudyData != null)
            {
                var dataSource = App.Instance.DataSources.FindByName(relatedStudyData.Study.Datasource);
                if (dataSource != null && dataSource.PatientData != null)
                {
                    //Send the current request to the locking queue
                    var requestID = _LockQueue.GenerateRequest(relatedStudyData.Context);

                    // The data source found here is passed in, so the worker does not look it up
                    // again.
                    Task.Factory.StartNew(() => { GetRelatedSeries(relatedStudyData, dataSource, requestID); });
                }
            }
        }

        private static void GetRelatedSeries(RelatedStudyData relatedStudyData, DataSource dataSource, uint requestID)
        {
            var study = relatedStudyData.Study;
            var context = relatedStudyData.Context;
            try
            {
                // ReadSeriesForStudy runs here, but Select is lazy: ToBrowserSeriesModel runs when
                // the receiver enumerates the results, on its own thread, outside this try block.
                var seriesInfos = dataSource.PatientData.ReadSeriesForStudy(study.StudyUID).Select(info => info.ToBrowserSeriesModel());

                if (!_LockQueue.IsLatestRequest(context, requestID))
                {
                    return;
                }
                relatedStudyData.SendResults(seriesInfos); //Callback
            }
            catch (Exception ex)
            {
                dataSource.Logging.Error("Error obtaining related studies", ex, study.GetLoggingContext());
                // ErrorAction is optional for callers that pass their own RelatedStudyData;
                // without it the error is only logged.
                if (relatedStudyData.ErrorAction != null)
                {
                    relatedStudyData.ErrorAction(ex);
                }
            }
        }
    }
}
