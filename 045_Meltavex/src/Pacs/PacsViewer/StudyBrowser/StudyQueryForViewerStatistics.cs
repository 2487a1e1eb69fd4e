using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.PACS.Common.Filters;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.Documents.Models;
using System.Linq;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.PacsViewer.StudyBrowser.Actions;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.PACS.Data;
using Meltavex.Applications.PacsViewer;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser
{
    /// <summary>
    /// Class provides Study Browser Query Provider for query requests from ViewerStatistics
    /// </summary>
    internal static class StudyQueryForViewerStatistics
    {
        private static readonly QueryConverter _QueryConverter = new QueryConverter();

        /// <summary>
        /// Registers the query engine for Viewer Statistics query requests.
        /// </summary>
        public static void RegisterForQueryRequests()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.TopLevelQueryRequest,
                                                            OnViewerStatisticsUpdateRequested);
        }

        /// <summary>
        /// Handles request from Plugin
        /// </summary>
        /// <param name="obj"></param>
        private static void OnViewerStatisticsUpdateRequested(Object obj)
        {
            // Any other message type on this mediator channel is ignored.
            if (obj is FilterQueryInfo)
            {
                FilterQueryInfo filterData = obj as FilterQueryInfo;

                // The archive queries block, so they run off the UI thread.
                Task.Factory.StartNew(() => QueryDataSourcesForStatistics(filterData));
            }
        }

        /// <summary>
        /// Query Datasources for radiologist Statistics
        /// </summary>
        /// <param name="filterData"></param>
        private static void QueryDataSourcesForStatistics(FilterQueryInfo filterData)
        {
            // Nothing is queried or reported when there are no filters.
            if (filterData.FilterDictionaries == null)
                return;

            Thread.CurrentThread.IsBackground = true;

            // Asynchronous delagates use the ThreadPool, so there is a limit
            // to the number of simultenous processes we should kick off.
            // When the number of thread is exceed, the process goes into a queue.
            try
            {
                List<System.Threading.WaitHandle> handles = new List<WaitHandle>();
                Dictionary<System.Threading.WaitHandle, IAsyncResult> queryOperations = new Dictionary<WaitHandle, IAsyncResult>();
                List<StudyPatientModel> queryResults = new List<StudyPatientModel>();
                foreach (var dictionary in filterData.FilterDictionaries)
                {
                    var filter = _QueryConverter.Generate(dictionary);
                    // Statistics need every matching study, so paging and incremental update by
                    // date are turned off.
                    filter.GetAllStudies = true;
                    filter.LastUpdatedDate = null;

                    // An empty string is passed when the filter names no source datasource.
                    string dataSources = dictionary.ContainsKey(StudyFilterType.DataSources) ? dictionary[StudyFilterType.DataSources].FilterValue : "";

                    foreach(var dataSource in CheckForUsageOfAutomatedDataSources(App.Instance.DataSources.FindDataSources(dataSources)))
                    {
                        // Offline or unauthenticated datasources are skipped without any message.
                        if(dataSource.Status == DataSourceStatus.OK && dataSource.Authenticated)
                        {
                            TaskActions.QueryDatasourceForStudiesParams parameters = new TaskActions.QueryDatasourceForStudiesParams()
                            {
                                Datasource = dataSource,
                                Filter = filter,
                                MostRecentStudiesOnly = false, 
                            };

                            Func<object, IEnumerable<StudyPatientModel>> callDelegate = new Func<object, IEnumerable<StudyPatientModel>>(TaskActions.QueryDatasourceForStudies);

                            // The datasource is passed as the async state so a failed query can be
                            // reported by its name.
                            IAsyncResult iar = callDelegate.BeginInvoke(parameters, null, dataSource);

                            queryOperations.Add(iar.AsyncWaitHandle, iar);
                            handles.Add(iar.AsyncWaitHandle);
                        }
                        
                    }

                    App.Instance.MainForm.ShowStatus(null, false);
                }

                // Handles completed queries in the order they finish, and each handle is removed
                // afterwards, so the loop ends once every query is done.
                while(handles.Count > 0)
                {
                    //Wait for any of the query tasks to complete (and receive the async result)
                    WaitHandle handle = handles[WaitHandle.WaitAny(handles.ToArray())];
                    if (queryOperations.ContainsKey(handle))
                    {
                        DataSource queriedDatasource = null;
                        try
                        {
                            IAsyncResult iar = queryOperations[handle];
                            var queryResult = ((iar as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate) as Func<object, IEnumerable<StudyPatientModel>>;

                            queriedDatasource = iar.AsyncState as DataSource;

                            var results = queryResult.EndInvoke(iar);

                            queryResults.AddRange(results);

                            // Only the last query left publishes the combined results. Earlier
                            // ones just add to the list.
                            if (queryOperations.Count == 1)
                            {
                                if (App.Instance.DataSources.MultiSourcePatientMatchingOnlineSources.Any())
                                {
                                    var countBeforeFilter = queryResults.Count();

                                    // With multi-source patient matching the same patient can come
                                    // from several archives, so only the newest study of each
                                    // patient ID and group is kept. For example, 10 studies for 4
                                    // patients become 4.
                                    queryResults = queryResults.OrderByDescending(st => st.StudyDate)
                                                               .GroupBy(st => st.Patient.ID + st.Patient.PatientGroup)
                                                               .Select(group => group.First())
                                                               .ToList();

                                    if (countBeforeFilter > queryResults.Count() && App.Instance.DataSources.PrimaryArchive != null)
                                        App.Instance.DataSources.PrimaryArchive.Logging.Verbose(string.Format("{0} Duplicate studies were filtered out of aggregated study list", countBeforeFilter - queryResults.Count()));
                                }

                                // When no datasource was queried, nothing is sent, because the
                                // loop never runs.
                                NotifyStatisticsQueryComplete(filterData.QueryOperationType, queryResults);

                                queryResults = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed query is reported without stopping the others. The results
                            // already collected are still published by the last query.
                            if (queriedDatasource != null)
                            {
                                App.Instance.ShowError(null, string.Format(Strings.StudyQueryBackgroundTask0001, queriedDatasource.SourceName), null, ex);
                            }
                        }
                        finally
                        {
                            handles.Remove(handle);
                            queryOperations.Remove(handle);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            { throw; }
            catch (Exception ex)
            {
                App.Instance.ShowError(null, Strings.R_StatisticsQueryBackgroundTask0001, null, ex);
            }
        }

        /// <summary>
        /// Update the Study Browser UI with new data.
        /// </summary>
        /// <param name="results">List of studies to display in the UI</param>
        private static void NotifyStatisticsQueryComplete(FilterQueryInfo.QueryOperation queryOp, IEnumerable<StudyPatientModel> results)
        {
            Trace.WriteLine("All Statistics Queries Completed - Updating Radiologist Productivity display");

            List<BrowserStudyModel> studies = new List<BrowserStudyModel>(results.Select(studyPatientModel => studyPatientModel.ToBrowserStudyModel()));
            RemoveDuplicates(studies);

            // Notify Study Browser
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.PopulateStudiesForStatistics, studies, true);
        }

        /// <summary>
        /// Returns a list of Data Sources that should be queried for studies.  
        /// It will check to see if Login parameters are provided on the Command line, 
        /// and will check the AutomationHost for Login Credentials if the called in Automation mode.
        /// If no Command line or automation Login parameters are found, it will revert to using the 
        /// connected data sources
        /// </summary>
        /// <param name="dataSources">A list of dataSources that were specified on the command line,
        /// or for the queried for the top-level query (The default)</param>
        /// <returns>A list of Datasources that the process should query for studies.</returns>
        private static List<DataSource> CheckForUsageOfAutomatedDataSources(List<DataSource> dataSources)
        {
            // In automated or command-line login mode, the given datasources are used only if
            // every one is either authenticated or has login info for its IP address. Otherwise
            // all connected datasources are used.
            if (App.CommandLine.ContainsKey("DataSourceLogin") || App.IsAutomated)
            {
                var dataSouceLoginInfo = App.AutomationHost.GetDataSourceLogin();

                bool useAutomatedDSinfo = false;
                if (dataSouceLoginInfo != null)
                {
                    useAutomatedDSinfo = dataSources.All(dataSource => dataSouceLoginInfo.ContainsKey(dataSource.IPAddress) || dataSource.Authenticated);
                }

                if (useAutomatedDSinfo == false)
                {
                    dataSources = App.Instance.DataSources.ConnectedDataSources.ToList();
                }
            }
            return dataSources;
        }

        /// <summary>
        /// Checks to see if the Study Browser Window is loaded yet, and blocks until the window is loaded. There is 
        /// a maximum (3s) timeout specified to ensure the thread does not needlessly block.
        /// </summary>
        private static void WaitForStudyBrowserWindowToLoad()
        {
            //when exiting workstation, main browser window is closed, but app continues running until finished. At that point, do not wait for this window to load
            for (int i = 0; !App.Instance.StudyBrowser.StudyBrowserWindowLoaded && i < 100; i++) Thread.Sleep(30);
        }

        /// <summary>
        /// Keeps the first of studies that share a datasource and StudyUID, and walks backwards so
        /// that removing an item does not shift the indexes still to be checked.
        /// </summary>
        private static void RemoveDuplicates(List<BrowserStudyModel> studies)
        {
            for (int i = studies.Count - 1; i >= 1; i--)
            {
                BrowserStudyModel studyToCheck = studies[i];

                for (int j = i - 1; j >= 0; j--)
                {
                    BrowserStudyModel compareStudy = studies[j];
                    if (studyToCheck.Datasource == compareStudy.Datasource && studyToCheck.StudyUID == compareStudy.StudyUID)
                    {
                        studies.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
