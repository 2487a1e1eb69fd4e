using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;
using Meltavex.Common.Remoting;
using Meltavex.HealthInformation;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using UnitTestHelpers = Meltavex.PACS.Data.UnitTestHelpers;
using Meltavex.Applications.PacsViewer.StudyBrowser.Messaging.UnitTestHelpers;


namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Handles selection changes by querying every relevant archive for the patient's studies,
    /// filling in procedure code data and sending one merged list.
    /// </summary>
    public static class RelatedStudiesRetriever
    {
        #region Thread Lock Management

        private static readonly RetrieverLocking _LockQueue = new RetrieverLocking();

        #endregion

        /// <summary>
        /// Registration for all of the messages that this handler handles.
        /// </summary>
        public static void RegisterForMessages()
        {
            // Both the study browser and the patient history view feed this handler; a bare
            // BrowserStudyModel is wrapped before it is used.
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedPatientStudiesChanged, OnSelectedStudyChanged);
            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.SelectedPatientStudiesChanged, OnSelectedStudyChanged);
        }

        private static DataSourcesHelper _dataSources = new DataSourcesHelper();

        public static void SetDataSourcesHelper(DataSourcesHelper dataSources)
        {
            _dataSources = dataSources;
        }

        /// <summary>
        /// Catch the notification that related studies have been requested.  Make the request
        /// and package the results.
        /// </summary>
        /// <param name="obj">Must either be a RelatedStudyData object, or the Study property must be
        /// set of the RelatedStudyData object.  OR the object must be a BrowserStudyModel
        /// object.</param>
        private static void OnSelectedStudyChanged(object obj)
        {
            var relatedStudyData = obj as RelatedStudyData;
            var browserStudyModelObject = obj as BrowserStudyModel;

            if (browserStudyModelObject != null)
            {
                // A bare study always uses context 1, the study browser context, and reports
                // results and errors back to the study browser.
                relatedStudyData = new RelatedStudyData
                    {
                        Context = 1,
                        Study = browserStudyModelObject,
                        SendResults = results =>
                            {
                                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.PatientHistoryResults, results);
                            },
                        ErrorAction = exception =>
                            {
                                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.RelatedStudiesErrorOccurred, exception);
                            },
                    };
            }

            if (relatedStudyData != null)
            {
                // Taken before the task starts, so a newer selection in the same context makes
                // this request stale at once.
                var request = _LockQueue.GenerateRequest(relatedStudyData.Context);

                Task.Factory.StartNew(() => GetRelatedStudies(relatedStudyData, request));
            }
        }

        /// <summary>
        /// Worker function to do the actual retrieval and packaging of the related study results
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
                var dataSourcesToQuery = dataSource.MultiSourcePatientMatchingEnabled
                                             ? _dataSources.MultiSourcePatientMatchingOnlineSources
                                             : new[] {dataSource};

                // Tracks the source being queried so the error can be logged against it; it stays
                // null if the failure happens before the first query.
                DataSource currentDataSource = null;
            
                try
                {
                    var patientInfo = new PatientIdentifier
                        {
                            PatientID = study.PatientId,
                            PatientGroup = study.PatientGroup
                        };
                    var studiesMatching = new List<BrowserStudyModel>();

                    foreach (var loopDataSource in dataSourcesToQuery)
                    {
                        // Stops between archives once a newer request exists, so no further
                        // archives are queried for a stale selection.
                        if (!_LockQueue.IsLatestRequest(context, request))
                        {
                            return;
                        }

                        currentDataSource = loopDataSource;
                        // ToList runs the query now, so the procedure code steps below work on a
                        // fixed list.
                        var studies = loopDataSource.PatientDataHelper.ReadPatientStudiesForPatient(patientInfo, TransformStudies).ToList();

                        var relatedStudies = ProcedureCodeHelper.FillInProcedureCodeData(studies,
                            loopDataSource.PatientDataHelper);

                        // Priorities are filled in only when procedure code data came back for
                        // this source.
                        if (relatedStudies != null)
                        {
                            // this can change for each loop iteration based on the datasource.
                            var viewerRulesService = RemotingHelper.GetRemoteObject<IReadProcedureCodeRelationships>(ServiceNames.ProcedureCodeRelationshipsService.ToString(),
                                                                                                           loopDataSource.IPAddress,
                                                                                                           loopDataSource.Port);

                            ProcedureCodeHelper.FillInProcedureCodePriority(relatedStudyData.Study, studies,
                                                                            relatedStudies, loopDataSource,
                                                                            viewerRulesService);
                        }

                        // Studies are added even when no procedure code data was found, so they
                        // still appear in the merged list.
                        studiesMatching.AddRange(studies);
                    }

                    // All Datasources are merged... This is not ideal when
                    // comparing two studies from the same datasource...
                    if (_LockQueue.IsLatestRequest(context, request))
                    {
                        // Sent once, after every archive has answered, and only if no newer
                        // request arrived during the queries.
                        relatedStudyData.SendResults(studiesMatching);
                    }
                }
                catch (Exception ex)
                {
                    if (currentDataSource != null)
                    {
                        currentDataSource.LoggingHelper.Error("Error obtaining related studies", ex, study.GetLoggingContext());
                    }
                    if (relatedStudyData.ErrorAction != null)
                    {
                        relatedStudyData.ErrorAction(ex);
                    }
                }
                finally
                {
                    // Raised on every path once a data source is found, whether the request ends
                    // in success, staleness or failure.
                    UnitTestMediator.Instance.NotifyColleagues(UnitTestMessages.RequestCompleted, study);
                }
            }
        }

        private static IEnumerable<BrowserStudyModel> TransformStudies(IEnumerable<PatientStudyInfo> studyList, string dataSourceName)
        {
            return studyList.Select(study => study.ToBrowserStudyModel(dataSourceName));
        }
    }
}
