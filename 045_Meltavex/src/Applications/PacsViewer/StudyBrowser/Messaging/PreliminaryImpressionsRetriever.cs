/*
 * Loads and saves preliminary impression reports for the selected study on background tasks. A
 * change of selected study starts a lookup whose result is published back to the study browser. A
 * saved report is inserted on its data source, and the browser filters are then reapplied. Both
 * paths depend on whether the data source supports the preliminary reports feature. A static
 * request counter shared by all lookups decides whether a finished lookup still publishes.
 * RegisterForMessages must be called before either handler runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    public class PreliminaryImpressionsRetriever
    {
        #region Private Members

        /// <summary>
        /// Guards only the increments and decrements of _requestCount; the check before publishing
        /// reads it without this lock.
        /// </summary>
        private static readonly object _RequestLock = new object();
        /// <summary>
        /// Number of lookups currently running in GetRelatedPreliminaryReportData, raised on entry
        /// and lowered in the finally block.
        /// </summary>
        private static int _requestCount;
        #endregion

        #region Public Methods

        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedPatientStudiesChanged, OnSelectedStudyChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.PreliminaryImpressionReportChanged, OnPreliminaryReportSaved);
        }

        #endregion

        #region Private Methods

        private static void OnPreliminaryReportSaved(object obj)
        {
            if (obj is PreliminaryImpression)
            {
                var report = obj as PreliminaryImpression;
                var dataSource = App.Instance.DataSources.FindByName(report.SelectedStudy.Datasource);
                if (dataSource != null && ServerSupportsFeature(dataSource))
                {
                    // The insert runs off the message thread, and any failure only reaches Trace,
                    // so the sender gets no error back.
                    Task.Factory.StartNew(() => InsertPreliminaryReport(report, dataSource));
                }
            }
        }

        private static void InsertPreliminaryReport(PreliminaryImpression report, Meltavex.PACS.Data.DataSource dataSource)
        {
            try
            {
                var preliminaryResult = new Meltavex.PACS.Services.DTOs.PreliminaryReportInfo
                {
                    StudyUID = report.StudyUID,
                    PatientID = report.PatiendID,
                    PatientGroup = report.PatientGroup,
                    Comments = report.Comment,
                    Result = report.Result,
                    CreatedOnDate = report.ReportChangeDate
                };

                dataSource.PatientData.InsertPreliminaryReport(preliminaryResult);

                // Filters are reapplied only after a successful insert, because an exception skips
                // this step.
                if (report.SelectedStudy != null)
                {
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        private static void OnSelectedStudyChanged(object obj)
        {
            var study = obj as BrowserStudyModel;
            if(study != null)
            {
                var dataSource = App.Instance.DataSources.FindByName(study.Datasource);
                if(dataSource != null)
                {
                    // Unlike the save path, the feature check is left to the worker, so an
                    // unsupported server still produces a message.
                    Task.Factory.StartNew(() => GetRelatedPreliminaryReportData(study, dataSource));
                }
            }
        }

        private static void GetRelatedPreliminaryReportData(BrowserStudyModel study, Meltavex.PACS.Data.DataSource dataSource)
        {
            lock (_RequestLock)
            {
                _requestCount++;
            }
            try
            {
                var retrievalMessage = new PreliminaryImpressionsMessage
                {
                    ServerSupportsPrelimReports = ServerSupportsFeature(dataSource),
                    PrelimReports = new List<PreliminaryImpression>(),
                    SelectedStudy = study
                };
                // When the feature is unsupported, the message still goes out with the flag false
                // and an empty report list.
                if (retrievalMessage.ServerSupportsPrelimReports)
                {
                    var impressions = dataSource.PatientData.FindPreliminaryReports(study.StudyUID, study.PatientGroup, study.PatientId);
                    retrievalMessage.AuthenticatedUserName = impressions.AuthenticatedUserName;

                    foreach (var impression in impressions.PreliminaryReports)
                    {
                        retrievalMessage.PrelimReports.Add(new PreliminaryImpression
                        {
                            AuthenticatedUserName = impression.CreatedByUserName,
                            Comment = impression.Comments,
                            Result = impression.Result,
                            ReportChangeDate = impression.CreatedOnDate
                        });
                    }
                }
                // Publishes only when no other lookup is running at this moment. If a second
                // selection started before this one finished, the count is 2 here and this result
                // is dropped, leaving the newer lookup to publish.
                if (_requestCount == 1)
                {
                    StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.PreliminaryImpressionsRetrieved, retrievalMessage);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            finally
            {
                // Runs on both success and failure, so a lookup that throws does not leave the
                // count raised and block later publishing.
                lock (_RequestLock)
                {
                    _requestCount--;
                }
            }
        }

        private static bool ServerSupportsFeature(Meltavex.PACS.Data.DataSource dataSource)
        {
            // Logs at verbose level on every negative check, so the save and lookup paths can both
            // write this entry.
            if (!dataSource.SupportsFeature(FeatureListEnum.PreliminaryReports))
            {
                dataSource.Logging.Verbose("The specified datasource does not support Preliminary Reports.");
                return false;
            }
            return true;
        }

        #endregion
    }
}
