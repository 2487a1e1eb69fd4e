/*
 * Handles report requests from the study browser and the report view. OnReportURLRequested turns
 * the message into a RelatedStudyReport, takes a request ID from RetrieverLocking on the caller's
 * thread and runs GetReportURL on a pool task. GetReportURL resolves the data source through the
 * replaceable DataSourcesHelper and authorizes report queries. A teaching-file study on a
 * teaching-file server gets HTML. Otherwise, when beta is enabled, it tries to fetch a
 * DICOM-wrapped PDF, checks the PDF's version with the RIS integration and caches it on disk, and
 * it builds report URLs when no verified latest version was found. IsLatestRequest is rechecked
 * between steps so a superseded request stops without calling back, and results reach callers only
 * through the delegates on RelatedStudyReport.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Meltavex.Applications.PacsViewer.StudyBrowser.Messaging.UnitTestHelpers;
using Meltavex.Instrumentation;
using Meltavex.Libraries;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators.ReportView;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Integration.RIS;
using App = Meltavex.Pacs.PacsViewer.App;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    public static class ReportURLRetriever
    {
        /// <summary>
        /// Shared by both registered messages: GenerateRequest in the handler and IsLatestRequest
        /// in the worker are paired through the request's Context number and the returned ID.
        /// </summary>
        private static readonly RetrieverLocking _LockQueue = new RetrieverLocking();
        /// <summary>
        /// Static, so a helper passed to SetDataSourcesHelper applies to every later request,
        /// including requests already queued but not yet started.
        /// </summary>
        private static DataSourcesHelper _dataSources = new DataSourcesHelper();

        /// <summary>
        /// No null check: a null helper makes GetReportURL throw at FindByName, which runs before
        /// the try block, so neither CancelReport nor the completion notification happens.
        /// </summary>
        public static void SetDataSourcesHelper(DataSourcesHelper dataSources)
        {
            _dataSources = dataSources;
        }

        public static void RegisterForMessages()
        {
            // Both mediators feed the same handler and therefore the same _LockQueue sequence for
            // a given context.
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestReportURL, OnReportURLRequested);

            ReportViewOutgoingMediator.Instance.Register(ReportViewOutgoingMessages.RequestReportURL, OnReportURLRequested);
        }

        /// <summary>
        /// obj is either a ready RelatedStudyReport carrying its own context and callbacks, or a
        /// BrowserStudyModel, for which callbacks forwarding to StudyBrowserIncomingMediator are
        /// built here; any other object leaves relatedStudyData null and is ignored.
        /// </summary>
        private static void OnReportURLRequested(object obj)
        {
            var relatedStudyData = obj as RelatedStudyReport;

            if (obj is BrowserStudyModel study)
            {
                // Every BrowserStudyModel request uses context 1, so they all share one request
                // sequence in _LockQueue.
                relatedStudyData = new RelatedStudyReport
                {
                    Context = 1,
                    Study = study,
                    URLResults = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ReportURLsAvailable, results); },
                    ReportText = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ReportTextAvailable, results); },
                    PDFResults = results =>
                    {
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudyReportPDFAvailable, results);
                    },
                    ShowUnverifiedReportMessage = () =>
                    {
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.UnverifiedReportAvailable, null);
                    },
                    CancelReport = () =>
                    {
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.CancelReportAvailable, null);
                    },
                    ReportVerisionVerified = () =>
                    {
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ReportVersionVerified, null);
                    }
                };
            }
            if (relatedStudyData != null)
            {
                // The ID is taken here, before the task starts, so IDs follow message order rather
                // than the order in which the pool happens to run tasks.
                var requestID = _LockQueue.GenerateRequest(relatedStudyData.Context);

                // All callbacks below are therefore invoked on a background thread.
                Task.Factory.StartNew(() => { GetReportURL(relatedStudyData, requestID); });
            }
        }

        private static void GetReportURL(RelatedStudyReport relatedStudyReport, uint request)
        {
            var study = relatedStudyReport.Study;
            var context = relatedStudyReport.Context;
            // Outside the try, so an exception from FindByName bypasses both the catch and the
            // finally.
            var dataSource = _dataSources.FindByName(study.Datasource);
            try
            {
                ReportData reportData = null;
                // With no data source or no PatientData nothing is delivered, not even
                // CancelReport; only the finally notification runs.
                if (dataSource != null && dataSource.PatientData != null)
                {
                    if (!_LockQueue.IsLatestRequest(context, request))
                    {
                        return;
                    }

                    // can we authorize?
                    _dataSources.Authorize(NovaPacsPermission.QueryReports);

                    // Both the study and the server must be teaching-file ones; otherwise the
                    // normal PDF/URL path runs.
                    if (study.IsTeachingFile && dataSource.IsTeachingFileServer)
                    {
                        var teachingFileIm = dataSource.GetMeltavexServiceInterface<ITeachingFileMapData>();

                        if (!_LockQueue.IsLatestRequest(context, request))
                        {
                            return;
                        }

                        // This branch delivers only ReportText, never URLs or PDF callbacks.
                        var report = teachingFileIm.GetReportHTML(study.StudyUID);

                        if (_LockQueue.IsLatestRequest(context, request))
                        {
                            relatedStudyReport.ReportText(report);
                        }
                    }
                    else
                    {
                        if (!_LockQueue.IsLatestRequest(context, request))
                        {
                            return;
                        }

                        // When beta is off, reportData stays null and only the URL step below
                        // runs.
                        if (App.Instance.IsBetaEnabled)
                        {
                            try
                            {
                                var reportIdentifier = new ReportIdentifier
                                {
                                    StudyUID = study.StudyUID
                                };
                                // The three caught exception types leave reportData null so the
                                // URL fallback runs; any other exception reaches the outer catch
                                // and cancels the report.
                                reportData = dataSource.PatientData.GetReport(reportIdentifier);
                            }
                            catch (RemotingException)
                            {
                                //No change to the report data
                            }
                            catch (NotSupportedException)
                            {
                                //No change to the report data
                            }
                            catch (SerializationException)
                            {
                                //No change to the report data
                            }
                        }
                        
                        // Receives the RIS verification result through IsLatestVersionOfReport;
                        // when it becomes true the URL step is skipped because the PDF already
                        // covers the report.
                        var urlsReturned = false;
                        if ((reportData != null && reportData.StudyHasDicomWrappedReport) && (reportData.RawBytes != null))
                        {
                            // The PDF is sent before the version check and before any
                            // latest-request check, so even a superseded request delivers its PDF.
                            relatedStudyReport.PDFResults(reportData.RawBytes);
                            var latestVersionVerified = true;
                            // latestVersionVerified starts true and is only cleared when no RIS
                            // integration exists or the check throws.
                            IsLatestVersionOfReport(dataSource, reportData, ref urlsReturned, ref latestVersionVerified);

                            // Saved whatever the verification outcome; SaveToStudyFolder logs its
                            // own failures instead of throwing.
                            SaveToStudyFolder(study, reportData);

                            if (!_LockQueue.IsLatestRequest(context, request))
                            {
                                return;
                            }

                            // Three outcomes: verification impossible gives the unverified message
                            // and stops with no URLs; verified but not latest gives CancelReport
                            // and then falls through to build URLs; verified latest gives
                            // ReportVersionVerified and skips URLs.
                            if (!latestVersionVerified)
                            {
                                relatedStudyReport.ShowUnverifiedReportMessage();
                                return;
                            }
                            else if (!urlsReturned)
                            {
                                relatedStudyReport.CancelReport();
                            }
                            else
                            {
                                relatedStudyReport.ReportVerisionVerified();
                            }
                        }
                        if (!urlsReturned)
                        {
                            // FirstUrl and SecondUrl are built from identical arguments; a null
                            // accession number becomes an empty string.
                            var reportUrl = dataSource.CreateStudyReportURL(study.PatientId, study.Accession ?? "",
                                study.StudyDate, study.StudyUID, false, patientGroup: study.PatientGroup);
                            var reportUrl2 = dataSource.CreateStudyReportURL(study.PatientId, study.Accession ?? "",
                                study.StudyDate, study.StudyUID, false, patientGroup: study.PatientGroup);
                            if (_LockQueue.IsLatestRequest(context, request))
                            {
                                relatedStudyReport.URLResults(new RelatedStudyReportUrls
                                {
                                    FirstUrl = reportUrl,
                                    SecondUrl = reportUrl2
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception caught here, including one thrown by a callback, ends in
                // CancelReport; it is only logged when a data source was found.
                if (dataSource != null)
                {
                    dataSource.Logging.Error("Error obtaining report URL", ex, study.GetLoggingContext());
                }
                relatedStudyReport.CancelReport();
            }
            finally
            {
                // Runs after early returns too, so one RequestCompleted is sent per request that
                // reached the try block.
                UnitTestMediator.Instance.NotifyColleagues(UnitTestMessages.RequestCompleted, study);
            }
        }

        /// <summary>
        /// Sets isLatestVersionOfReport from VerifyDiagnosticReportVersion(ProcedureID,
        /// ContentDate). When there is no IIntegration service, or the call throws, it sets
        /// latestVersionVerified to false and leaves isLatestVersionOfReport at the caller's value,
        /// which is false in GetReportURL.
        /// </summary>
        private static void IsLatestVersionOfReport(DataSource dataSource, ReportData reportData, ref bool isLatestVersionOfReport, ref bool latestVersionVerified)
        {
            var integration = dataSource.GetMeltavexServiceInterface<IIntegration>();
            if (integration != null)
            {
                try
                {
                    isLatestVersionOfReport = integration.VerifyDiagnosticReportVersion(reportData.ProcedureID, reportData.ContentDate);
                }
                catch (Exception ex)
                {
                    Logging.Default.Warning("Error verifying latest version of study report with RIS:  " + ex.Message);
                    latestVersionVerified = false;
                }
            }
            else
            {
                latestVersionVerified = false;
            }
        }

        /// <summary>
        /// Writes RawBytes to DiagnosticReport.pdf in the study's cache folder, built from
        /// PatientGroup, PatientId and StudyUID, overwriting any earlier file; it does nothing
        /// under ClickOnce, and errors are logged, not thrown.
        /// </summary>
        private static void SaveToStudyFolder(BrowserStudyModel study, ReportData reportData)
        {
            try
            {
                if (App.Instance.IsRunningAsClickOnce)
                {
                    return;
                }

                var folder = DicomFileSystem.Instance.CreateCacheFolderName(study.PatientGroup, study.PatientId,
                    study.StudyUID);
                // Directory.CreateDirectory also creates missing parent folders.
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                var bytes = reportData.RawBytes;

                var path = Path.Combine(folder, "DiagnosticReport.pdf");

                File.WriteAllBytes(path, bytes);
            }
            catch (Exception ex)
            {
                Logging.Default.Error("Unable to store diagnostic report to cache folder", ex);
            }
        }
    }
}
