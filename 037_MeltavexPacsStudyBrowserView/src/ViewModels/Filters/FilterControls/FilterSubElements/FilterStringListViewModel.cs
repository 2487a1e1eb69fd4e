/*
 * Backs a single-choice string list filter for saved filters, time frames, birth date or
 * assigned-to. The SelectedItem setter accepts only listed values, null or empty, and keeps the
 * previous value so a custom dialog can revert it. If the option list is still empty, the value is
 * held aside and applied later by SetInitialValue. DoCustomAction sends an outgoing request for
 * the matching editor, passing RevertToPreviousSelection as its callback. The FilterInfo methods
 * also carry custom data that the parent list stores per filter type.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements
{
    public class FilterStringListViewModel : FilterObjectBase
    {
        /// <summary>
        /// In this class StringListType is only checked for SavedFilters. DoCustomAction chooses
        /// its action from FilterType instead.
        /// </summary>
        public enum FilterListTypes
        {
            SavedFilters,
            TimeFrameFilters,
            BirthDate,
            AssignedTo,
        }

        /// <summary>
        /// Collection of filter options to show in list box
        /// </summary>
        public ObservableCollection<string> FilterOptions { get; set; }

        /// <summary>
        /// Type of the filter for this group, used to perform actions on selecting an option from the list
        /// </summary>
        public FilterListTypes StringListType { get; set; }

        /// <summary>
        /// Set to true by RevertToPreviousSelection. This class neither reads nor resets it.
        /// </summary>
        public bool SuspendFilterQueryRefresh { get; set; }

        private string _previousSelection;
        public string PreviousSelection
        {
            get { return _previousSelection; }
        }

        private string _initialSelectedItem = string.Empty;

        private string _selectedItem;

        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    // The previous value is recorded before validation, so even a value that is
                    // then rejected moves the current item into _previousSelection.
                    _previousSelection = _selectedItem;
                    if (FilterOptions.Any())
                    {
                        // Null and empty values are always accepted. With options {"", "Today"},
                        // "Yesterday" is logged and ignored, and SelectedItem stays unchanged.
                        if (!FilterOptions.Any(item => item == value) && !String.IsNullOrEmpty(value))  // Value presented is not in the list of allowed values
                        {
                            Trace.WriteLine(String.Format("String passed in to filter {0} with value {1} is not a valid selection for the filter type",
                                FilterName, value));
                            return;
                        }
                        if (StringListType == FilterListTypes.SavedFilters)
                        {
                            Trace.WriteLine(string.Format("Setting Saved Filters Value to {0}", value));
                        }
                        _selectedItem = value;

                        RaisePropertyChanged(() => SelectedItem);

                        // The choice is sent outward only for saved filters on the search tab, and
                        // only when it did not come from an incoming message.
                        if (StringListType == FilterListTypes.SavedFilters && ParentListView != null && ParentListView.ListTabType == FilterTabType.SearchTab && !StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                        {
                            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedSavedFilterChanged, _selectedItem);
                        }
                    }
                    else
                    {
                        // With no options loaded yet the value is only held for SetInitialValue;
                        // _selectedItem and bindings stay unchanged.
                        _initialSelectedItem = value;
                    }
                }
            }
        }

        /// <summary>
        /// Used as the revert callback in outgoing dialog requests. The setter records the value
        /// being left, so after a revert _previousSelection holds the value that was just
        /// abandoned.
        /// </summary>
        public void RevertToPreviousSelection()
        {
            if (_previousSelection != null)
            {
                SuspendFilterQueryRefresh = true;
                SelectedItem = _previousSelection;
            }
        }


        public FilterStringListViewModel()
        {
            FilterOptions = new ObservableCollection<string>();
        }

        /// <summary>
        /// Copies only the option strings. The selection, list type and base settings start at
        /// their defaults.
        /// </summary>
        public FilterStringListViewModel(FilterStringListViewModel filterStringList)
        {
            FilterOptions = new ObservableCollection<string>();  // Options don't change for the disabled version
            if (filterStringList != null)
            {
                foreach (string option in filterStringList.FilterOptions)
                {
                    FilterOptions.Add(option);
                }
            }
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(StringListType);
            result.Append(":  ");
            foreach (var option in FilterOptions)
            {
                result.Append(option);
                result.Append(", ");
            }
            return result.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Time frame and birth date send the parent's custom data cast to CustomTimeSpan, which
        /// throws if it is another type. Assigned-to sends the stored user name, or null when there
        /// is no custom data. Saved filters send every non-empty option except those starting with
        /// Strings.EditSavedFilters. Other filter types do nothing. The first two cases need
        /// ParentListView to be set.
        /// </summary>
        protected internal void DoCustomAction()
        {
            ICustomFilterData currentSelection;
            switch (FilterType)
            {
                case StudyFilterType.TimeFrames:
                case StudyFilterType.BirthDate:
                    currentSelection = ParentListView.GetCustomData(FilterType);
                    TimeSpanMessage timeSpanMessage = new TimeSpanMessage
                    {
                        CustomTimeSpan = (CustomTimeSpan)currentSelection,
                        FilterList = ParentListView,
                        FilterType = FilterType,
                        RevertSettingCallback = RevertToPreviousSelection
                    };
                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.TimeSpanRequested, timeSpanMessage);
                    break;
                case StudyFilterType.AssignedTo:
                    currentSelection = ParentListView.GetCustomData(FilterType);
                    AssignedToMessage assignedToMessage = new AssignedToMessage
                    {
                        FilterList = ParentListView,
                        FilterType = StudyFilterType.AssignedTo,
                        UserName = (currentSelection == null) ? null : currentSelection.CustomStringValue,
                        RevertSettingCallback = RevertToPreviousSelection
                    };
                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.CustomAssignedToRequested, assignedToMessage);
                    break;
                case StudyFilterType.SavedFilters:
                    string[] filterNames = (from item in FilterOptions
                                            where !item.StartsWith(Strings.EditSavedFilters) && !string.IsNullOrEmpty(item)
                                            select item).ToArray();
                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.EditSavedFiltersRequested, filterNames);
                    break;
            }
        }

        public void Reset()
        {
            // Null bypasses validation. If the option list is empty, it instead clears the
            // deferred initial value.
            SelectedItem = null;
        }

        public FilterInfo GetFilterInfo()
        {
            FilterInfo filterInfo = new FilterInfo
            {
                Visible = Visible,
                Width = Width,
                FilterValue = SelectedItem,
                Type = FilterType,
            };
            // Custom data is taken from the parent list by filter type, so ParentListView must be
            // set.
            filterInfo.SetCustomFilterData(ParentListView.GetCustomData(filterInfo.Type));

            return filterInfo;
        }

        /// <summary>
        /// A width under 40 becomes 130. The stored value passes through SelectedItem validation,
        /// so one no longer listed is ignored, and the custom data is written back to the parent
        /// list.
        /// </summary>
        public void InitFromFilterInfo(FilterInfo filterInfo)
        {
            Visibility = filterInfo.Visible ? Visibility.Visible : Visibility.Collapsed;
            Width = filterInfo.Width;
            if (Width < 40)
            {
                Width = 130;
            }
            SelectedItem = filterInfo.FilterValue;
            ParentListView.SetCustomData(FilterType, filterInfo.GetCustomFilterData());

        }

        public void SetToEmptyString()
        {
            // The empty string is selected only when it is one of the options. Otherwise the
            // selection is left as it is.
            if (FilterOptions != null && FilterOptions.Contains(string.Empty))
            {
                SelectedItem = string.Empty;
            }
        }

        public void SetInitialValue()
        {
            // Applies the value held back while the list was empty. A null or empty held value
            // does nothing, and the held value is kept after use.
            if (!string.IsNullOrEmpty(_initialSelectedItem))
            {
                SelectedItem = _initialSelectedItem;
            }
        }
    }
}
