using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using DataUnitTestHelpers = Meltavex.PACS.Data.UnitTestHelpers;
using Meltavex.Applications.PacsViewer.StudyBrowser.Messaging.UnitTestHelpers;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Handles both study browser and patient history requests for extended prior studies, querying
    /// each archive on its own task and sending results page by page.
    /// </summary>
    public static class ExtendedRelatedStudiesRetriever
    {
        #region Thread Lock Management

        /// <summary>
        /// One request counter per context, kept separately from RelatedStudiesRetriever's, so a
        /// new extended request drops only older extended requests in the same context.
        /// </summary>
        private static readonly RetrieverLocking _LockQueue = new RetrieverLocking();

        #endregion

        /// <summary>
        /// Registration for all of the messages that this handler handles.
        /// </summary>
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RelatedStudiesRequest, OnExtendedPatientHistoryRequested);
            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.RelatedStudiesRequest, OnExtendedPatientHistoryRequested);
        }

        /// <summary>
        /// Replaceable through SetDataSourcesHelper so another set of data sources can be supplied.
        /// </summary>
        private static DataSourcesHelper _dataSources = new DataSourcesHelper();

        public static void SetDataSourcesHelper(DataSourcesHelper dataSources)
        {
            _dataSources = dataSources;
        }

        /// <summary>
        /// Catch the notification that related studies have been requested (but from extended query).
        /// Make the request and package the results.
        /// </summary>
        /// <param name="obj">Must be of type RelatedStudyData, and must have the Study property set on
        /// a non-null BrowserStudyModel object.</param>
        private static void OnExtendedPatientHistoryRequested(object obj)
        {
            var relatedStudyData = obj as RelatedStudyData;

            if (relatedStudyData != null)
            {
                // The number is taken here, on the calling thread, so a later request for the same
                // context supersedes this one before its background work starts.
                var request = _LockQueue.GenerateRequest(relatedStudyData.Context);

                Task.Factory.StartNew(() => GetRelatedStudies(relatedStudyData, request));
            }
        }

        /// <summary>
        /// Worker function to do the actual retrieval and packaging of the related extended study results
        /// for the specified study.  NOTE: This method is intended to be run on a 
        /// background thread (not the UI thread!).
        /// </summary>
        /// <param name="relatedStudyData">Must have the context and the study model to retrieve the list for.</param>
        /// <param name="request">The request number.  This needs to match the value associated with this context
        /// in the thread locking _LockQueue, otherwise do nothing.</param>
        private static void GetRelatedStudies(RelatedStudyData relatedStudyData, uint request)
        {
            var study = relatedStudyData.Study;
            var context = relatedStudyData.Context;
            var dataSource = _dataSources.FindByName(study.Datasource);
            if (dataSource != null && dataSource.PatientDataHelper != null)
            {
                // With multi-source patient matching, every online matching source is queried for
                // the same patient ID and group; otherwise only the study's own source is queried.
                var dataSourcesToQuery = dataSource.MultiSourcePatientMatchingEnabled
                                             ? _dataSources.MultiSourcePatientMatchingOnlineSources
                                             : new[] {dataSource};
                try
                {
                    var patientInfo = new PatientIdentifier
                    {
                        PatientID = study.PatientId,
                        PatientGroup = study.PatientGroup
                    };

                    var pendingTasks = new List<Task>();
                    foreach (var loopDataSource in dataSourcesToQuery)
                    {
                        // Stops starting queries once a newer request exists for this context;
                        // queries already started check again on their own.
                        if (!_LockQueue.IsLatestRequest(context, request))
                        {
                            return;
                        }

                        // Copied into a local so each task captures its own data source rather
                        // than the shared loop variable.
                        var localLoopDataSource = loopDataSource;
                        var patientDataHelper = loopDataSource.PatientDataHelper;
                        var task = Task.Factory.StartNew(() => 
                            GetExtendedRelatedStudiesForDataSource(relatedStudyData, patientDataHelper, patientInfo, localLoopDataSource, request, study));
                        pendingTasks.Add(task);
                    }
                    // Block until all queries are done.
                    Task.WaitAll(pendingTasks.ToArray());
                }
                finally
                {
                    // Raised in every case, including a stale request or an exception, so waiters
                    // always see the request finish.
                    UnitTestMediator.Instance.NotifyColleagues(UnitTestMessages.RequestCompleted, study);
                }
            }
        }

        private static void GetExtendedRelatedStudiesForDataSource(RelatedStudyData relatedStudyData, DataUnitTestHelpers.ClientPatientDataHelper patientDataHelper, PatientIdentifier patientInfo, DataSource dataSource, uint request, BrowserStudyModel study)
        {
            try
            {
                var queryParams = new PartialQueryParams<PatientIdentifier>
                {
                    QueryParams = patientInfo
                };

                // Results arrive in pages; each page is sent as it arrives, and
                // MoreResultsStillPending tells the receiver whether more pages follow.
                bool moreResults = true;
                while (moreResults == true)
                {
                    // Checked before each page query so that paging stops once a newer request
                    // exists.
                    if (!_LockQueue.IsLatestRequest(relatedStudyData.Context, request))
                    {
                        return;
                    }

                    var metaRelatedStudies = patientDataHelper.ReadExtendedPatientStudiesForPatient(queryParams, TransformStudies, out moreResults).ToList();

                    // Checked again after the query, which may take a long time, so results of a
                    // superseded request are never sent.
                    if (!_LockQueue.IsLatestRequest(relatedStudyData.Context, request))
                    {
                        return;
                    }

                    var result = new ExtendedRelatedStudiesResults { MoreResultsStillPending = moreResults, Studies = metaRelatedStudies };
                    relatedStudyData.SendResults(result);
                }
            }
            catch (Exception ex)
            {
                if (dataSource != null)
                {
                    dataSource.LoggingHelper.Error("Error obtaining related studies from nova exchange", ex, study.GetLoggingContext());
                }
                if (relatedStudyData.ErrorAction != null)
                {
                    // The error box is shown only when an ErrorAction is supplied.
                    relatedStudyData.ErrorAction(ex);
                    ErrorBox.Show("Error retrieving extended study information", ex, "Extended Query Error");
                }
            }
        }

        private static IEnumerable<BrowserStudyModel> TransformStudies(IEnumerable<PatientStudyInfo> studyList, string dataSourceName)
        {
            return studyList.Select(study => study.ToBrowserStudyModel(dataSourceName));
        }
    }
}
