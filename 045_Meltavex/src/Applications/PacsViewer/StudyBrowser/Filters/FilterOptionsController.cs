/*
 * Wires the study browser's filter messages to a RefreshFiltersBackgroundTaskForStudyBrowserView
 * that queries filter option lists. A change of the current filter set, or an uninitialized active
 * filter, starts a query on a thread-pool task, while a completed authentication is passed on to
 * the same task object. Selecting data sources clears UserCanceledAuthentication on those not yet
 * authenticated. UpdateFilterGroup turns a list of returned items into a multi-select option group
 * and sends it back to the study browser.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.ClientData.Messages;
using Meltavex.PACS.Common.Filters;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using DataSource = Meltavex.PACS.Data.DataSource;
using StudyBrowserIncomingMessages = Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserIncomingMessages;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Common;
using System;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    public static class FilterOptionsController
    {
        /// <summary>
        /// Last FilterDataSourceChanged received for the current filter set; it is null when the
        /// last message was not one.
        /// </summary>
        private static FilterDataSourceChanged _currentFilterDataSources;
        private static RefreshFiltersBackgroundTaskForStudyBrowserView _refreshFiltersTask;

        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestForFilterOptionsCurrentSet, OnCurrentFilterSetChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestForFilterOptionsActiveSet, OnActiveFilterSetChanged);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedDataSourcesChanged, OnSelectedDataSourcesChanged); 
            AuthenticationMediator.Instance.Register(AuthenticationMessages.SingleAuthenticationComplete, OnAuthenticationCompleted);
            // The handlers use this object, so RegisterForMessages must run before any of these
            // messages arrive.
            _refreshFiltersTask = new RefreshFiltersBackgroundTaskForStudyBrowserView();
        }

        private static void OnSelectedDataSourcesChanged(object obj)
        {
            string dataSourceList = obj as string;
            if (dataSourceList != null)
            {
                // The exact value CommonStrings.All covers every configured source; otherwise the
                // string is a '|'-separated list of names looked up one by one, with unknown names
                // skipped.
                if (dataSourceList == CommonStrings.All)
                {
                    foreach (DataSource enabledSource in App.Instance.DataSources.Sources)
                    {
                        // Only sources still in NotAuthenticated status have the flag cleared;
                        // sources in other states keep theirs.
                        if (enabledSource.Status == Meltavex.PACS.Data.DataSourceStatus.NotAuthenticated)
                        {
                            enabledSource.UserCanceledAuthentication = false;
                        }
                    }
                }
                else
                {
                    foreach (var dataSourceName in dataSourceList.Split('|'))
                    {
                        var dataSource = App.Instance.DataSources.FindByName(dataSourceName);
                        if ( (dataSource != null) && (dataSource.Status == Meltavex.PACS.Data.DataSourceStatus.NotAuthenticated) )
                        {
                            dataSource.UserCanceledAuthentication = false;
                        }
                    }
                }
            }
        }

        private static void OnAuthenticationCompleted(object obj)
        {
            _refreshFiltersTask.SignalAuthenticationComplete();
        }

        private static void OnActiveFilterSetChanged(object obj)
        {
            if (Workspace.ClosingAllStudies)
            {
                return;
            }
            var activeFilters = obj as List<FilterListViewModel>;

            if (activeFilters != null && activeFilters.Count > 0)
            {
                foreach (var activeFilter in activeFilters)
                {
                    // Filters whose data is already initialized are skipped, so only new filters
                    // in the active set trigger a query.
                    if (!activeFilter.FilterDataInitialized)
                    {
                        // Built inside the loop, so each task captures its own filter and source
                        // list; these queries pass false, whereas the current-set handler passes
                        // true.
                        FilterDataSourceChanged filterDataSourceInfo = new FilterDataSourceChanged()
                        {
                            DataSourceList = activeFilter.DataSources.SelectedValues,
                            FilterListWhereDataSourceChanged = activeFilter
                        };

                        Task.Factory.StartNew(() =>
                        {
                            _refreshFiltersTask.QueryForFilterOptions(filterDataSourceInfo, false);
                        });
                    }
                }
            }
        }

        private static void OnCurrentFilterSetChanged(object obj)
        {
            // Any other object, including null, clears the stored current set.
            _currentFilterDataSources = obj as FilterDataSourceChanged;
            if (_currentFilterDataSources != null)
            {
                Task.Factory.StartNew(() =>
                {
                    _refreshFiltersTask.QueryForFilterOptions(_currentFilterDataSources, true);
                });
            }

            // Only a null message asks the authentication side to clean up; a message of some
            // other type does neither this nor a query.
            if (obj == null)
            {
                AuthenticationMediator.Instance.NotifyColleagues(AuthenticationMessages.DoCleanup, null);                 
            }
        }

        public static void UpdateFilterGroup(FilterGroupMultiSelectViewModel.FilterGroupTypes filterGroupType, object[] dataItems, Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists.FilterListViewModel filterList)
        {
            FilterGroupMultiSelectViewModel filterGroup = new FilterGroupMultiSelectViewModel()
            {
                FilterGroupType = filterGroupType
            };

            // A null item array still sends a group, with an empty option list.
            if (dataItems != null)
            {
                foreach (var dataItem in dataItems)
                {
                    FilterGroupOption fgo = new FilterGroupOption()
                    {
                        OptionName = dataItem.ToString()
                    };

                    filterGroup.OptionList.Add(fgo);

                    if (filterGroupType == FilterGroupMultiSelectViewModel.FilterGroupTypes.Physician)
                    {
                        // For physician groups each item must be a ControlItem whose contextValue
                        // casts to int, otherwise the cast throws; the map keeps the display text
                        // against that number.
                        PhysicianMap.AddPhysician(dataItem.ToString(), (int)((ControlItem)dataItem).contextValue);
                    }
                }
            }

            FilterGroupOptionsUpdateMessage message = new FilterGroupOptionsUpdateMessage()
            {
                FilterGroupToUpdate = filterGroup,
                FilterList = filterList
            };

            // The message pairs the new group with the filter list it belongs to.
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.FilterGroupOptionListChanged, message, true);
        }
    }
}
