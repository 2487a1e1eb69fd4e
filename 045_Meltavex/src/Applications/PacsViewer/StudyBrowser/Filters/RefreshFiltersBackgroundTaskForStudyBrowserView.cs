/*
 * Fills the study browser's filter lists with the values each selected data source offers, such as
 * patient groups, facilities, modalities, physicians and teaching-file pathology fields, and keeps
 * a per-source cache of them. QueryForFilterOptions runs one request at a time under _updateLock.
 * For each request it authenticates any source that needs it, blocking this thread until
 * SignalAuthenticationComplete is called. It then replays cached values for sources queried less
 * than five minutes ago and requeries the rest. The Retrieve methods build item arrays and pass
 * them to SendResults, which both caches them and pushes them to the filter list. A request
 * counter makes the first moment with no requests pending broadcast InitialAuthenticationComplete,
 * and only that once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meltavex.Common.Remoting;
using Meltavex.PACS.ClientData;
using Meltavex.PACS.ClientData.Messages;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.AnatomicLocation;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using AnatomicLocationInfo = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.AnatomicLocation.AnatomicLocationInfo;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    public class RefreshFiltersBackgroundTaskForStudyBrowserView
    {
        /// <summary>
        /// Created unsignaled and reset before each authentication is dispatched, so a request
        /// waits until SignalAuthenticationComplete sets it; no other code in this class sets it.
        /// </summary>
        private readonly ManualResetEvent _authenticationEvent = new ManualResetEvent(false);
        /// <summary>
        /// Held for the whole body of QueryForFilterOptions, so concurrent requests cannot
        /// interleave cache writes, authentication waits or the LastQueryOptionsTime stamps.
        /// </summary>
        private readonly object _updateLock = new object();
        /// <summary>
        /// Guards only _requestCount and _initialAuthenticationComplete; it is separate from
        /// _updateLock so a request is counted before it starts waiting for the update lock.
        /// </summary>
        private readonly object _requestLock = new object();
        /// <summary>
        /// Per source and per filter group, the last items sent. Only SendResults writes it, and
        /// entries are overwritten but never removed; whether an entry is fresh is judged by the
        /// source's LastQueryOptionsTime.
        /// </summary>
        private readonly Dictionary<DataSource, Dictionary<FilterGroupMultiSelectViewModel.FilterGroupTypes, Object[]>> _cachedResults = new Dictionary<DataSource, Dictionary<FilterGroupMultiSelectViewModel.FilterGroupTypes, Object[]>>();
        /// <summary>
        /// Filled only for NovaPacs sources that are teaching-file servers, so SendCachedResults
        /// sends anatomic locations only for those.
        /// </summary>
        private readonly Dictionary<DataSource, List<AnatomicLocationInfo>> _cachedAnatomicLocationData = new Dictionary<DataSource, List<AnatomicLocationInfo>>();
        /// <summary>
        /// Set once and never cleared, so this instance broadcasts InitialAuthenticationComplete at
        /// most once.
        /// </summary>
        private bool _initialAuthenticationComplete;
        private int _requestCount;
        private readonly FilterOptions.CustomHeadersRetriever _customHeadersRetriever = new FilterOptions.CustomHeadersRetriever();

        /// <summary>
        /// updateActiveFilterSetCustomHeaders is only passed on to the custom headers retriever;
        /// any exception that escapes the body is reported against the primary archive rather than
        /// against a particular source.
        /// </summary>
        public void QueryForFilterOptions(FilterDataSourceChanged dataSourceChangedData, bool updateActiveFilterSetCustomHeaders)
        {
            try
            {
                lock (_requestLock)
                {
                    // Counted before waiting on _updateLock, so queued requests also keep the
                    // count above zero. For example, with two overlapping calls the count goes 1,
                    // 2, 1, 0, and only the second call's finally broadcasts.
                    _requestCount++;
                }
                lock (_updateLock)
                {
                    FilterListViewModel where = dataSourceChangedData.FilterListWhereDataSourceChanged;

                    List<DataSource> selectedDataSources = _customHeadersRetriever.GetSelectedDataSources(dataSourceChangedData.DataSourceList);
                    // The selection is replaced by the application's own matching source
                    // instances, so the caches below are keyed by those instances and not by the
                    // objects in the incoming list.
                    selectedDataSources = CheckForNeedToConnectToDataSources(selectedDataSources);

                    // A null or empty result sends nothing, but the finally block still decrements
                    // the counter.
                    if (selectedDataSources != null && selectedDataSources.Count > 0)
                    {
                        _customHeadersRetriever.UpdateCustomHeadersForSingleFilterSet(selectedDataSources, where, updateActiveFilterSetCustomHeaders);

                        // Reached only with a non-empty list. A list made only of DICOM sources
                        // goes to the mediator as UpdateListForDICOM; a mixed list makes the
                        // filter list requery and marks it initialized.
                        if (AllDataSourcesAreDicomDataSources(selectedDataSources))
                        {
                            StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                                StudyBrowserIncomingMessages.UpdateListForDICOM,
                                new UpdateListForDICOM
                                {
                                    FilterList = where
                                });
                        }
                        else
                        {
                            // A null filter list skips this step, but the loop below still passes
                            // that null to the cache and requery paths.
                            if (where != null)
                            {
                                where.RequeryForDataSourceFilterData();
                                where.FilterDataInitialized = true;
                            }
                        }

                        foreach (DataSource dataSource in selectedDataSources)
                        {
                            // Each source chooses on its own, so one request can mix cached
                            // replays and live queries.
                            if (DataFromDataSourceIsRecent(dataSource))
                                SendCachedResults(dataSource, where);
                            else
                                RequeryAndSendFilterData(dataSource, where);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ShowError(App.Instance.DataSources.PrimaryArchive, ex);
            }
            finally
            {
                lock (_requestLock)
                {
                    // The check runs inside the same lock as the decrement, so only one finally
                    // can see zero first and set the flag.
                    _requestCount--;
                    if (!_initialAuthenticationComplete && _requestCount == 0)
                    {
                        _initialAuthenticationComplete = true;
                        AuthenticationMediator.Instance.NotifyColleagues(AuthenticationMessages.InitialAuthenticationComplete, null);
                    }
                }
            }
        }

        public void SignalAuthenticationComplete()
        {
            // Releases the thread blocked in CheckForNeedToConnectToDataSources. A Set that comes
            // before that method's Reset is cleared by it, so the signal has to follow the
            // dispatched Authenticate.
            _authenticationEvent.Set();
        }

        /// <summary>
        /// The three retrievals each catch their own exceptions, so a failure in one still lets the
        /// next run.
        /// </summary>
        private void RequeryAndSendFilterData(DataSource dataSource, FilterListViewModel filterList)
        {
            // Reset network connection idle timer
            dataSource.PrepareForRemoteCall();

            RetrieveFilterValues(dataSource, filterList);
            RetrievePhysicianFilterValues(dataSource, filterList);
            RetrievePathologyFilterValues(dataSource, filterList);

            // Stamped after all three retrievals, whether or not they produced results;
            // DataFromDataSourceIsRecent compares it with DateTime.Now.
            dataSource.LastQueryOptionsTime = DateTime.Now;
        }

        private void SendCachedResults(DataSource dataSource, FilterListViewModel filterList)
        {
            // The indexer needs an existing entry, which DataFromDataSourceIsRecent has already
            // confirmed before this is called. Every cached group is replayed.
            foreach (var item in _cachedResults[dataSource])
            {
                FilterOptionsController.UpdateFilterGroup(item.Key, item.Value, filterList);
            }
            if (_cachedAnatomicLocationData.ContainsKey(dataSource))
            {
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                    StudyBrowserIncomingMessages.AnatomicLocationUpdate,
                    new AnatomicLocationListData
                    {
                        AnatomicLocationList = _cachedAnatomicLocationData[dataSource],
                        FilterList = filterList
                    });
            }
        }

        private bool DataFromDataSourceIsRecent(DataSource dataSource)
        {
            // The comparison is strict. For example, 4 min 59 s since the last query counts as
            // recent, and exactly 5 min does not, so the source is requeried.
            bool optionIsRecent = (DateTime.Now - dataSource.LastQueryOptionsTime) < TimeSpan.FromMinutes(5);
            // A source whose retrievals threw before any SendResults has no cache entry, so it is
            // always requeried, whatever its time stamp.
            return _cachedResults.ContainsKey(dataSource) && optionIsRecent;
        }

        private bool AllDataSourcesAreDicomDataSources(List<DataSource> dataSources)
        {
            return dataSources.All(dataSource => dataSource.Type == DataSource.SourceType.Dicom);
        }

        /// <summary>
        /// Returns null for null input; otherwise it returns a new list, which may be empty.
        /// </summary>
        private List<DataSource> CheckForNeedToConnectToDataSources(List<DataSource> dataSources)
        {
            if (dataSources == null)
                return null;

            foreach (var dataSource in dataSources)
            {
                // Authenticate runs on the UI thread through App.UIDispatch. This thread waits
                // first for the event and then for WaitUntilFullyAuthenticated before it checks
                // the next source.
                if (dataSource.ShouldTryAuthentication)
                {
                    _authenticationEvent.Reset();
                    // The local copy gives the dispatched lambda its own variable for this
                    // iteration.
                    DataSource innerDataSource = dataSource;
                    App.UIDispatch(() => innerDataSource.Authenticate());
                    _authenticationEvent.WaitOne();

                    dataSource.WaitUntilFullyAuthenticated();
                }
            }

            // Matches on SourceName against every registered source and keeps the authenticated
            // ones that are not offline. Sources that failed authentication drop out without an
            // error. Duplicate names in either list produce duplicate entries.
            var matchingDataSources = from source in dataSources
                                      from dataSource in App.Instance.DataSources.Sources
                                      where dataSource.Authenticated && dataSource.SourceName == source.SourceName && dataSource.Type != DataSource.SourceType.Offline
                                      select dataSource;

            return matchingDataSources.ToList();
        }

        private void SendResults(DataSource dataSource, FilterListViewModel filterList, FilterGroupMultiSelectViewModel.FilterGroupTypes field, Object[] items)
        {
            // The cache is written before the filter list is updated, so items stay cached even if
            // UpdateFilterGroup throws.
            if (!_cachedResults.ContainsKey(dataSource))
            {
                _cachedResults[dataSource] = new Dictionary<FilterGroupMultiSelectViewModel.FilterGroupTypes, object[]>();
            }
            _cachedResults[dataSource][field] = items;

            FilterOptionsController.UpdateFilterGroup(field, items, filterList);
        }

        private void RetrieveFilterValues(DataSource dataSource, FilterListViewModel filterList)
        {
            try
            {
                // The feature flag chooses between groups limited to the current user and all
                // distinct groups.
                List<string> tempList = dataSource.SupportsFeature(FeatureListEnum.LimitedPatientGroups)
                    ? dataSource.PatientData.ReadDistinctPatientGroupsForUser()
                    : dataSource.PatientData.ReadDistinctPatientGroups();

                // Each item takes the group name as both of its arguments.
                Object[] comboItems = new Object[tempList.Count];
                for (int i = 0; i < tempList.Count; i++)
                    comboItems[i] = new Libraries.WindowsControls.ControlItem(tempList[i], tempList[i]);

                var field = FilterGroupMultiSelectViewModel.FilterGroupTypes.PatientGroup;
                // Patient groups are sent for every source type; only the groups below depend on
                // the NovaPacs type.
                SendResults(dataSource, filterList, field, comboItems);

                // Meltavex specific filters
                if (dataSource.Type == DataSource.SourceType.NovaPacs)
                {
                    // Only NotSupportedException is handled here: it logs a warning and skips the
                    // groups not yet sent. Other exceptions reach the outer catch and ShowError.
                    try
                    {
                        Security.IFacilityData facilityData = dataSource.GetMeltavexServiceInterface<Security.IFacilityData>();
                        // The feature flag chooses the parameterless overload or a call with an
                        // empty FacilityFilter.
                        Security.FacilityInfo[] facilities = dataSource.SupportsFeature(FeatureListEnum.SimplifiedFacilitiesInterface)
                            ? facilityData.GetFacilitiesForUser()
                            : facilityData.GetFacilitiesForUser(new Security.FacilityFilter());
                        // A null facility array skips only this group; modalities are still read.
                        if (facilities != null)
                        {
                            comboItems = new Object[facilities.Length];
                            for (int i = 0; i < facilities.Length; i++)
                                comboItems[i] = new Libraries.WindowsControls.ControlItem(facilities[i].Name, facilities[i].FacilityID);

                            field = FilterGroupMultiSelectViewModel.FilterGroupTypes.Facilities;
                            SendResults(dataSource, filterList, field, comboItems);
                        }

                        // Meltavex specific filter
                        IModalitiesData pacsModalitiesData = dataSource.GetMeltavexServiceInterface<IModalitiesData>();
                        // Each modality's Code is used as both the label and the value.
                        List<ModalityInfo> usedModalities = pacsModalitiesData.ReadModalitiesInUse();
                        comboItems = new Object[usedModalities.Count];
                        for (int i = 0; i < usedModalities.Count; i++)
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(usedModalities[i].Code, usedModalities[i].Code);

                        field = FilterGroupMultiSelectViewModel.FilterGroupTypes.Modalities;
                        SendResults(dataSource, filterList, field, comboItems);
                    }
                    catch (NotSupportedException)
                    {
                        dataSource.Logging.Warning(string.Format("Error getting filter values from datasource {0}", dataSource.SourceName), Instrumentation.ErrorSeverity.Medium);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(dataSource, ex);
            }
        }

        private static void ShowError(DataSource dataSource, Exception ex)
        {
            // The status text is always shown; the error dialog only when a source is given.
            App.Instance.MainForm.ShowStatus(Strings.R_RefreshFiltersBackgroundTask0002, false);
            if (dataSource != null)
                App.Instance.ShowError(dataSource, string.Format(Strings.RefreshFiltersBackgroundTask0001, dataSource.SourceName), null, ex);
        }


        private void RetrievePhysicianFilterValues(DataSource dataSource, FilterListViewModel filterList)
        {
            try
            {
                // Meltavex specific filters
                if (dataSource.Type == DataSource.SourceType.NovaPacs)
                {
                    try
                    {
                        // Casts to DatasetArchive to get its address and port. Any other
                        // Meltavex-type source fails the cast, and the outer catch reports that
                        // failure.
                        Security.IUserData userData = RemotingHelper.GetRemoteObject<Security.IUserData>(Security.ServiceNames.UserData.ToString(), ((DatasetArchive)dataSource).IPAddress, (int)((DatasetArchive)dataSource).Port);
                        // Items are labelled as "LastName, FirstName" and carry the UserID as
                        // their value.
                        Security.UserInfo[] userInfos = userData.GetUsersByRoleGroup(NovaPacsRoleGroups.Physicians.ToString());
                        Object[] comboItems = new Object[userInfos.Length];
                        for (int i = 0; i < userInfos.Length; i++)
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(string.Format("{0}, {1}", userInfos[i].LastName, userInfos[i].FirstName), userInfos[i].UserID);

                        var field = FilterGroupMultiSelectViewModel.FilterGroupTypes.Physician;
                        SendResults(dataSource, filterList, field, comboItems);
                    }
                    catch (NotSupportedException)
                    {
                        dataSource.Logging.Warning(string.Format("Error getting physician values from datasource {0}", dataSource.SourceName), Instrumentation.ErrorSeverity.Medium);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(dataSource, ex);
            }
        }

        private void RetrievePathologyFilterValues(DataSource dataSource, FilterListViewModel filterList)
        {
            try
            {
                // Meltavex specific filters
                if (dataSource.Type == DataSource.SourceType.NovaPacs && dataSource.IsTeachingFileServer)
                {
                    try
                    {
                        IPathologyData authPathologyData = dataSource.GetMeltavexServiceInterface<IPathologyData>();
                        var pathologicCategories = authPathologyData.ReadPathologicCategoryInfos();
                        Object[] comboItems = new Object[pathologicCategories.Count];

                        for (int i = 0; i < pathologicCategories.Count; i++)
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(pathologicCategories[i].Name, pathologicCategories[i].ID);

                        FilterGroupMultiSelectViewModel.FilterGroupTypes field = FilterGroupMultiSelectViewModel.FilterGroupTypes.PathologicCategory;
                        SendResults(dataSource, filterList, field, comboItems);

                        // read Organ Systems with Anatomic Locations
                        var organSystems = authPathologyData.ReadOrganSystemInfos();
                        var anatomicLocations = new List<Meltavex.PACS.Services.AnatomicLocationInfo>();
                        comboItems = new Object[organSystems.Count];
                        for (int i = 0; i < organSystems.Count; i++)
                        {
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(organSystems[i].Name, organSystems[i].ID);
                            // One remote call per organ system; all of their anatomic locations
                            // are gathered into one list.
                            anatomicLocations.AddRange(authPathologyData.GetAnatomicLocationByOrganSystemID(organSystems[i].ID));
                        }

                        field = FilterGroupMultiSelectViewModel.FilterGroupTypes.OrganSystem;
                        SendResults(dataSource, filterList, field, comboItems);

                        // First maps each location's organ system ID to its name. It throws
                        // InvalidOperationException when no organ system read above matches, and
                        // the outer catch reports that through ShowError.
                        var anatomicNames = anatomicLocations.Select(aInfo => new AnatomicLocationInfo
                            {
                                ID = aInfo.ID,
                                AnatomicName = aInfo.Name,
                                OrganSystem = organSystems.First(o => o.ID == aInfo.OrganSystem).Name
                            }).ToList();

                        // The list is sent before it is cached, so if the notification throws,
                        // nothing is cached for this source and the groups after it are not sent.
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                            StudyBrowserIncomingMessages.AnatomicLocationUpdate,
                            new AnatomicLocationListData
                            {
                                AnatomicLocationList = anatomicNames,
                                FilterList = filterList
                            });
                        _cachedAnatomicLocationData[dataSource] = anatomicNames;

                        // difficulty and quality

                        var difficulties = authPathologyData.ReadDifficultyInfos();
                        // Difficulty and quality items use Description as the label and ID as the
                        // value.
                        comboItems = new Object[difficulties.Count];
                        for (int i = 0; i < difficulties.Count; i++)
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(difficulties[i].Description, difficulties[i].ID);

                        field = FilterGroupMultiSelectViewModel.FilterGroupTypes.Difficulty;
                        SendResults(dataSource, filterList, field, comboItems);

                        var qualities = authPathologyData.ReadQualityInfos();
                        comboItems = new Object[qualities.Count];
                        for (int i = 0; i < qualities.Count; i++)
                            comboItems[i] = new Libraries.WindowsControls.ControlItem(qualities[i].Description, qualities[i].ID);

                        field = FilterGroupMultiSelectViewModel.FilterGroupTypes.Quality;
                        SendResults(dataSource, filterList, field, comboItems);
                    }
                    catch (NotSupportedException)
                    {
                        dataSource.Logging.Warning(string.Format("Error getting teaching files fields from datasource {0}", dataSource.SourceName), Instrumentation.ErrorSeverity.Medium);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(dataSource, ex);
            }
        }
    }
}
