/*
 * Runs study-browser queries on a background task. A LoadStudiesList message with a
 * FilterQueryInfo cancels any running query and starts QueryDataSources. QueryDataSources converts
 * each filter, authenticates data sources when allowed, and starts one asynchronous query per
 * usable source. Results are gathered as each query completes. When the last one finishes they may
 * be reduced to one study per patient and merged with stat studies, then converted, stripped of
 * duplicates and published as a refresh or an update. The last filter, last data source list,
 * cancellation source, authentication event and per-source stat setting cache are static and
 * shared by all requests; RegisterForQueryRequests must run before any messages are handled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Meltavex.Applications.PacsViewer;
using Meltavex.PACS.Common;
using Meltavex.PACS.Common.Filters;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer.StudyBrowser.Actions;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Shared.Messaging;
using Meltavex.PACS.ClientData.Messages;
using Meltavex.Pacs.AutomationHost;
using System.Diagnostics;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser
{
    internal static class StudyQueryForStudyBrowserView
    {
        private static readonly QueryConverter _QueryConverter = new QueryConverter();
        /// <summary>
        /// Kept between requests; its ToString text decides whether the next query is an update or
        /// clears the list first.
        /// </summary>
        private static PatientStudiesFilter _lastQueryFilter;

        /// <summary>
        /// Manual-reset event: reset before each authentication attempt and set when a
        /// SingleAuthenticationComplete message arrives.
        /// </summary>
        private static readonly ManualResetEvent _AuthenticationEvent = new ManualResetEvent(false);

        /// <summary>
        /// Serializes cancel-and-restart of query tasks between concurrent requests.
        /// </summary>
        private static readonly object _QueryLock = new object();

        /// <summary>
        /// A change in this string between requests also clears the existing study list.
        /// </summary>
        private static string _lastDataSourceList;

        private static CancellationTokenSource _taskCancellationTokenSource;

        /// <summary>
        /// Keyed by SourceIdentifier; only successful service reads are cached, so a failed lookup
        /// is retried on the next call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _AlwaysShowStatStudies = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Returns false for a null source or empty identifier, then tries the cache, then the
        /// source's IQuerySettingsData service. A missing service or any exception yields false,
        /// and the exception is traced.
        /// </summary>
        public static bool AlwaysShowStatStudies(DataSource dataSource)
        {
            if (dataSource == null || string.IsNullOrEmpty(dataSource.SourceIdentifier))
            {
                return false;
            }
            if (_AlwaysShowStatStudies.ContainsKey(dataSource.SourceIdentifier))
            {
                return _AlwaysShowStatStudies[dataSource.SourceIdentifier];
            }

            IQuerySettingsData service = null;
            try
            {
                service = dataSource.GetMeltavexServiceInterface<IQuerySettingsData>();

                if (service != null)
                {
                    var retVal = service.AlwaysShowStatStudies;
                    _AlwaysShowStatStudies[dataSource.SourceIdentifier] = retVal;
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Remoting Exception:  Unable to check always show stat study setting: " + ex.Message);
            }
            return false;
        }

        public static void RegisterForQueryRequests()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.LoadStudiesList, OnStudiesListUpdateRequested);
            AuthenticationMediator.Instance.Register(AuthenticationMessages.SingleAuthenticationComplete, OnAuthenticationCompleted);
        }


        private static void OnAuthenticationCompleted(object obj)
        {
            _AuthenticationEvent.Set();
        }

        /// <summary>
        /// Payloads that are not FilterQueryInfo are logged but start no query.
        /// </summary>
        private static void OnStudiesListUpdateRequested(object obj)
        {
            lock (_QueryLock)
            {
                Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage("Q1:  Received Query Request");

                if (obj is FilterQueryInfo)
                {
                    if (_taskCancellationTokenSource != null)
                    {
                        // Signals the previous task's token, which that task checks between steps
                        // and while waiting for results.
                        _taskCancellationTokenSource.Cancel();
                    }
                    _taskCancellationTokenSource = new CancellationTokenSource();
                    FilterQueryInfo filterData = obj as FilterQueryInfo;
                    Task.Factory.StartNew(() => QueryDataSources(filterData, _taskCancellationTokenSource.Token), _taskCancellationTokenSource.Token);
                }
            }
        }

        private static void QueryDataSources(FilterQueryInfo filterData, CancellationToken cancellationToken)
        {
            // A request with no filter dictionaries ends here without clearing or publishing
            // anything.
            if (filterData.FilterDictionaries == null) return;

            // Marks the pool thread as background so a blocked query cannot keep the process
            // alive.
            Thread.CurrentThread.IsBackground = true;
            try
            {
                var asyncWaitHandles = new List<WaitHandle>();
                var asyncResults = new Dictionary<WaitHandle, IAsyncResult>();
                var listsForAllData = new List<StudyPatientModel>();

                cancellationToken.ThrowIfCancellationRequested();

                foreach (FilterData filterDictionary in filterData.FilterDictionaries)
                {
                    PatientStudiesFilter queryFilter = _QueryConverter.Generate(filterDictionary);

                    Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage(string.Format("Q2:  Converted to Filter DTO: {0}", queryFilter));

                    // We want to clear out current results if the query filter has changed since the last time we did it
                    if (_lastQueryFilter != null && queryFilter.ToString() == _lastQueryFilter.ToString())
                        filterData.QueryOperationType = FilterQueryInfo.QueryOperation.Update;
                    else
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ClearExistingStudyList, null);

                    // Stored after the comparison so the next request is compared against this
                    // one.
                    _lastQueryFilter = queryFilter;

                    queryFilter.MaxStudies = filterData.MaxStudies;

                    // The date is cleared on every query, so each query is sent without it.
                    queryFilter.LastUpdatedDate = null;

                    // Empty string when the filter names no data sources; that value is still
                    // passed to FindDataSources.
                    string datasourceList = filterDictionary.ContainsKey(StudyFilterType.DataSources) ?
                        filterDictionary[StudyFilterType.DataSources].FilterValue : "";

                    if (_lastDataSourceList != datasourceList)
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ClearExistingStudyList, null);

                    _lastDataSourceList = datasourceList;

                    var dataSources = App.Instance.DataSources.FindDataSources(datasourceList);

                    dataSources = CheckForUsageOfAutomatedDataSources(dataSources);

                    // Case-insensitive prefix checks: the assigned-to-me value becomes a
                    // placeholder token for later substitution, and the no-one value becomes an
                    // empty string. Any other value is sent unchanged.
                    if (queryFilter.AssignedTo != null)
                    {
                        if (queryFilter.AssignedTo.StartsWith(CommonStrings.AssignedToMeValue, StringComparison.InvariantCultureIgnoreCase))
                            queryFilter.AssignedTo = "[[CURRENTUSERNAME]]";//currentuser has to be applied post dto creation
                        else if (queryFilter.AssignedTo.StartsWith(CommonStrings.AssignedToNoOneValue, StringComparison.InvariantCultureIgnoreCase))
                            queryFilter.AssignedTo = string.Empty;
                    }
                    Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage(string.Format("Q3:  Querying {0} Data Sources", dataSources.Count));

                    foreach (var dataSource in dataSources)
                    {
                        // Check to see whether this datasource has been authenticated
                        if (!dataSource.Authenticated)
                        {
                            if (dataSource.ShouldTryAuthentication)
                            {
                                // Waits at most about three seconds for the browser window before
                                // any authentication prompt appears.
                                WaitForStudyBrowserWindowToLoad();
                                // Reset before dispatching so a signal left over from an earlier
                                // authentication cannot release the wait below early.
                                _AuthenticationEvent.Reset();
                                // serialize getting ready for authentiction and attempted authentications from this thread.
                                App.UIDispatch(new Action(() => dataSource.Authenticate()));
                                
                                // wait until authentication works.
                                _AuthenticationEvent.WaitOne();
                                // The event only marks one completed attempt, so the source's own
                                // full-authentication wait follows.
                                dataSource.WaitUntilFullyAuthenticated();
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Sources that are still unauthenticated or whose status is not OK are
                        // skipped, so they contribute no handle.
                        if (dataSource.Status != DataSourceStatus.OK || !dataSource.Authenticated)
                            continue;

                        TaskActions.QueryDatasourceForStudiesParams queryDatasourceForStudiesParams = new TaskActions.QueryDatasourceForStudiesParams()
                        {
                            Datasource = dataSource,
                            Filter = queryFilter,
                            MostRecentStudiesOnly = App.Instance.Preferences.General.MostRecentStudies
                        };

                        Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage(string.Format("Q4:  Querying {0} for studies - filter = {1}", dataSource.SourceName, queryFilter));

                        // Call Query Datasource for studies via background thread
                        Func<object, IEnumerable<StudyPatientModel>> query = TaskActions.QueryDatasourceForStudies;
                        // The delegate runs on a pool thread; the data source is passed as
                        // AsyncState so its name is available when results or errors are handled.
                        var asyncResult = query.BeginInvoke(queryDatasourceForStudiesParams, null, dataSource);
                        // Each wait handle maps back to its IAsyncResult, so the handle returned
                        // by WaitAny locates the call to end.
                        asyncResults.Add(asyncResult.AsyncWaitHandle, asyncResult);
                        asyncWaitHandles.Add(asyncResult.AsyncWaitHandle);
                    }
                    App.Instance.MainForm.ShowStatus(null);

                }
                
                // One handle is removed per iteration in the finally block, so the loop ends once
                // every started query has been handled.
                while (asyncWaitHandles.Count > 0)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage("QC:  Query Cancelled by New Incoming Request");

                        // On cancellation the pending entries are dropped, and the thrown
                        // OperationCanceledException is caught silently by the outer handler.
                        asyncResults.Clear();
                        asyncWaitHandles.Clear();

                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    // WaitAny blocks until some query finishes and returns its index in the array
                    // copy, which matches the list order.
                    WaitHandle wh = asyncWaitHandles[WaitHandle.WaitAny(asyncWaitHandles.ToArray())];

                    if (asyncResults.ContainsKey(wh))
                    {
                        DataSource errorDataSource = null;

                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            IAsyncResult ar = asyncResults[wh];

                            // The remoting AsyncResult exposes the original delegate, which is
                            // needed to call EndInvoke; EndInvoke rethrows any exception from the
                            // query.
                            var prevResult = ((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate as Func<object, IEnumerable<StudyPatientModel>>;
                            errorDataSource = ar.AsyncState as DataSource;

                            Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage(string.Format("Q6:  Query Results Received for {0}", errorDataSource.SourceName));

                            listsForAllData.AddRange(prevResult.EndInvoke(ar));

                            // A count of one means this is the last pending query. Example: with
                            // three sources the count falls 3, 2, 1, and results are published
                            // only when the third completes.
                            if (asyncWaitHandles.Count == 1)
                            {
                                // Examine the results of multi matching result batches in order to order the results from
                                // the most recent to oldest study. So that with studies that are exactly alike, we just keep
                                // the most recent data
                                if (App.Instance.DataSources.MultiSourcePatientMatchingOnlineSources.Any() && App.Instance.Preferences.General.MostRecentStudies)
                                {
                                    var originalCount = listsForAllData.Count();

                                    // Sorting newest first and keeping the first of each group
                                    // leaves the newest study per key. Example: two studies for ID
                                    // "123" in group "G" share key "123G", and only the
                                    // later-dated one survives.
                                    var results = listsForAllData
                                                    .OrderByDescending(st => st.StudyDate)
                                                    .GroupBy(st => st.Patient.ID + st.Patient.PatientGroup)
                                                    .Select(grp => grp.First())
                                                    .ToList();

                                    if (originalCount > results.Count() && App.Instance.DataSources.PrimaryArchive != null)
                                    {
                                        App.Instance.DataSources.PrimaryArchive.Logging.Verbose(
                                            $"{originalCount - results.Count()} Duplicate studies were filtered out of aggregated study list");
                                    }

                                    //add in stat studies being shown
                                    var statStudies = AddStatStudiesAsNeeded(listsForAllData);

                                    listsForAllData = results;

                                    if (statStudies != null && statStudies.Any())
                                    {
                                        listsForAllData.AddRange(statStudies);
                                    }
                                }

                                cancellationToken.ThrowIfCancellationRequested();

                                NotifyQueryComplete(filterData.QueryOperationType, listsForAllData);
                                // The list is published only once, since this branch runs only for
                                // the last handle.
                                listsForAllData = null;
                                App.Instance.MainForm.ShowStatus(null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is shown only when the data source is known, and its name
                            // goes into the message.
                            if (errorDataSource != null)
                            {
                                App.Instance.ShowError(null, string.Format(Strings.StudyQueryBackgroundTask0001, errorDataSource.SourceName), null, ex);
                            }
                        }
                        finally
                        {
                            // Removal happens on success and failure alike, so one failing source
                            // cannot stall the loop.
                            asyncWaitHandles.Remove(wh);
                            asyncResults.Remove(wh);
                        }

                    }
                }
            }
            catch (OperationCanceledException)
            { }
            catch (Exception e)
            {
                // Any other failure of the whole query is shown as a single general error.
                App.Instance.ShowError(null, Strings.R_StudyQueryBackgroundTask0005, null, e);
            }
        }

        /// <summary>
        /// Converts the results to browser models and removes duplicates. Refresh sends
        /// NewQueryResultsLoaded and Update sends NewQueryMoreResultsLoaded; both also notify
        /// automation. Any other operation value publishes nothing.
        /// </summary>
        private static void NotifyQueryComplete(FilterQueryInfo.QueryOperation queryOp, IEnumerable<StudyPatientModel> results)
        {
            Trace.WriteLine("All Queries Completed - Updating Study Browser View");

            var studies = results.Select(studyPatientModel => studyPatientModel.ToBrowserStudyModel()).ToList();

            RemoveDuplicates(studies);

            Meltavex.Applications.PacsViewer.AutomationHelper.AddMessage("Q7: Sending query results");

            switch (queryOp)
            {
                case FilterQueryInfo.QueryOperation.Refresh:
                    StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.NewQueryResultsLoaded, studies);
                    PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.QueryResultsAvailable, studies);
                    break;
                case FilterQueryInfo.QueryOperation.Update:
                    StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.NewQueryMoreResultsLoaded, studies);
                    PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.QueryResultsAvailable, studies);
                    break;
            }
        }

        /// <summary>
        /// Applies only when a DataSourceLogin argument is given or the app is automated. The
        /// requested sources are kept only if each has login info keyed by its IP address or is
        /// already authenticated. Otherwise, including when no login info exists, every connected
        /// source is used. An empty request list passes the All check and stays empty.
        /// </summary>
        private static List<DataSource> CheckForUsageOfAutomatedDataSources(List<DataSource> dataSources)
        {
            if (App.CommandLine.ContainsKey("DataSourceLogin") || App.IsAutomated)
            {
                // If data source login is used then either make sure to query ALL data sources or ALL of the data sources provided in the dictionary
                // Grab the data source info to see if the provided data sources are valid and have been logged into.
                Dictionary<string, Dictionary<string, string>> dataSourceLoginInfo = App.AutomationHost.GetDataSourceLogin();
                bool queryDesiredDatasources = false;

                if (dataSourceLoginInfo != null)
                {
                    queryDesiredDatasources = dataSources.All(dataSource => dataSourceLoginInfo.ContainsKey(dataSource.IPAddress) || dataSource.Authenticated);
                }

                if (!queryDesiredDatasources)
                {
                    dataSources = App.Instance.DataSources.ConnectedDataSources.ToList();
                }
            }

            return dataSources;
        }

        /// <summary>
        /// Groups studies by data source and returns the Stat studies that are not Verified from
        /// the first group whose source has the always-show setting on. It returns null for empty
        /// input or when no source has the setting. The result is a deferred query, evaluated when
        /// enumerated.
        /// </summary>
        public static IEnumerable<StudyPatientModel> AddStatStudiesAsNeeded(IEnumerable<StudyPatientModel> studies)
        {
            if (studies != null && studies.Any())
            {
                var groupByDatasource = studies.GroupBy(study => study.Datasource);
                foreach (var group in groupByDatasource)
                {
                    if (group != null && group.Any() && AlwaysShowStatStudies(group.First().Datasource))
                    {
                        // only returns stat studies - still have to remove duplicates after this
                        return group.Where(s => s.StudyPriority == StudyPriority.Stat && s.StudyStatus != StudyStatus.Verified);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Polls up to 100 times at 30 ms each, so it gives up after roughly three seconds.
        /// </summary>
        public static void WaitForStudyBrowserWindowToLoad()
        {
            // Give the application a chance to show the browser, before initiating authentication (usually when client runs a query)
            // even when no one does we give up after 3 seconds
            for(int i = 0; !App.Instance.StudyBrowser.StudyBrowserWindowLoaded && i < 100; ++i)
            { 
                Thread.Sleep(30);
			}
        }

        /// <summary>
        /// Keeps the first occurrence of each data source and study UID pair. Walking backward
        /// means RemoveAt never shifts an index still to be visited. Example: [a, b, a'] compares
        /// a' at index 2 with index 0, removes it and leaves [a, b].
        /// </summary>
        public static void RemoveDuplicates(List<BrowserStudyModel> studies)
        {
            for (int index = studies.Count - 1; index >= 1; index--)
            {
                // locate all study item models searching backward from the end of the list
                BrowserStudyModel item = studies[index];
                for (int i = index - 1; i >= 0; i--)
                {
                    // compare that model with the ones previously added
                    BrowserStudyModel compare = studies[i];
                    if (item.Datasource == compare.Datasource && item.StudyUID == compare.StudyUID)
                    {
                        studies.RemoveAt(index);
                        break;
                    }
                }
            }
        }
    }
}
