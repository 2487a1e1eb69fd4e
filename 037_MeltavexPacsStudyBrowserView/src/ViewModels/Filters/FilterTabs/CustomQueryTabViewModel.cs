/*
 * Filter tab whose content is an advanced worklist chosen by the user, made of several custom
 * query filter rows. Command objects wired back to this view model create, edit, save, cancel,
 * delete and close these worklists. Editing works on a candidate: EditAdvancedWorklist and
 * NewAdvancedWorklist remember the prior worklist in _lastWorklist and show the filter panel.
 * SaveFilterChanges or CancelFilterChanges then commits or restores it and collapses the panel
 * again. Results go out through StudyBrowserOutgoingMediator (worklist created or removed, active
 * filter set) and FilterMediator (tab closed, filter height). Query data and active filters come
 * only from enabled rows of the current worklist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using CustomFilterData = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public class CustomQueryTabViewModel : FilterTabBase
    {
        /// <summary>
        /// Worklists the tab can show. It is not created here, so it must be assigned before
        /// SetWorklist, SaveFilterChanges or DeleteWorklist use it.
        /// </summary>
        private ObservableCollection<AdvancedWorklist> _advancedWorklists;
        /// <summary>
        /// True from NewAdvancedWorklist until the next SaveFilterChanges. It tells the save to
        /// keep _lastWorklist in the list instead of replacing it.
        /// </summary>
        private bool _creatingNew;
        /// <summary>
        /// Worklist that was current before an edit or a new worklist began. Cancel restores it,
        /// and saving an edit removes it from the list.
        /// </summary>
        private AdvancedWorklist _lastWorklist;
        /// <summary>
        /// Several methods read this field directly rather than the property, so they skip the
        /// header and command updates in its setter.
        /// </summary>
        private AdvancedWorklist _currentWorklist;
        private Visibility _filterVisibility;

        /// <summary>
        /// Applies the span to the TimeFrames filter of the row at displaySetIndex. The call does
        /// nothing when there is no worklist or row set, when the span is null, or when the index
        /// is at or past the row count. Only the upper bound is checked, so callers pass a
        /// non-negative index.
        /// </summary>
        public override void SetCustomTimeSpanFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex)
        {
            if ((CurrentWorklist != null) && (CurrentWorklist.FilterSet != null) && (customTimeSpan != null) && (displaySetIndex < CurrentWorklist.FilterSet.Count))
            {
                CurrentWorklist.FilterSet[displaySetIndex].Filter.SetCustomData(customTimeSpan, StudyFilterType.TimeFrames);
            }
        }

        /// <summary>
        /// Same checks and row lookup as SetCustomTimeSpanFilter, but it targets the BirthDate
        /// filter of the row.
        /// </summary>
        public override void SetCustomBirthDateFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex)
        {
            if ((CurrentWorklist != null) && (CurrentWorklist.FilterSet != null) && (customTimeSpan != null) && (displaySetIndex < CurrentWorklist.FilterSet.Count))
            {
                CurrentWorklist.FilterSet[displaySetIndex].Filter.SetCustomData(customTimeSpan, StudyFilterType.BirthDate);
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a different collection is assigned. Adding or removing
        /// worklists relies on the collection's own change events.
        /// </summary>
        public ObservableCollection<AdvancedWorklist> AdvancedWorklists 
        {
            get { return _advancedWorklists; }
            set
            {
                if (_advancedWorklists != value)
                {
                    _advancedWorklists = value;
                    RaisePropertyChanged(() => AdvancedWorklists);
                }
            }
        }

        /// <summary>
        /// Setting a worklist also renames the tab to its name, which can send FilterTabNameChanged
        /// through the base class. Setting null leaves the header as it was. The edit and delete
        /// commands are enabled only while a worklist is selected.
        /// </summary>
        public AdvancedWorklist CurrentWorklist
        {
            get { return _currentWorklist; }
            set
            {
                if(_currentWorklist != value)
                {
                    _currentWorklist = value;

                    if (_currentWorklist!= null)
                        Header = _currentWorklist.WorklistName;

                    EditAdvancedWorklistFilterCommand.SetWorklistSelected(_currentWorklist != null);
                    DeleteAdvancedWorklistCommand.SetWorklistSelected(_currentWorklist != null);
                    
                    RaisePropertyChanged(() => CurrentWorklist);
                }
            }
        }

        /// <summary>
        /// Visible means edit mode. All three commands are told so and the filter height is
        /// recalculated. The setter body runs only on an actual change.
        /// </summary>
        public Visibility FilterVisibility
        {
            get { return _filterVisibility; }
            set
            {
                if(_filterVisibility != value)
                {
                    _filterVisibility = value;
                    RaisePropertyChanged(() => FilterVisibility);

                    var selectionMode = (value == Visibility.Visible);
                    NewAdvancedWorklistFilterCommand.SetEditingWorklist(selectionMode);
                    EditAdvancedWorklistFilterCommand.SetEditingWorklist(selectionMode);
                    DeleteAdvancedWorklistCommand.SetEditingWorklist(selectionMode);
                    UpdateCustomFilterSize();
                }
            }
        }

        public EditAdvancedWorklistFilterCommand EditAdvancedWorklistFilterCommand { get; set; }
        public NewAdvancedWorklistFilterCommand NewAdvancedWorklistFilterCommand { get; set; }
        public DeleteAdvancedWorklistCommand DeleteAdvancedWorklistCommand { get; set; }
        public CloseAdvancedWorklistCommand CloseAdvancedWorklistCommand { get; set; }
        public SaveFilterChangesCommand SaveFilterChangesCommand { get; set; }
        public CancelFilterChangesCommand CancelFilterChangesCommand { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// The commands must exist before FilterVisibility is set, because its setter calls into
        /// them. Setting the header to "+" goes through the Header property, so it can send
        /// FilterTabNameChanged.
        /// </summary>
        public CustomQueryTabViewModel()
        {
            CurrentSizes = new CurrentSizes();
            InitializeCommands();

            TemplateName = "CustomQueryTemplate";
            Header = "+";
            Width = 30;
            // default(Visibility) is Visible, so this assignment counts as a change. It runs the
            // setter, which leaves the commands out of edit mode and sends an initial
            // FilterHeightChanged of 110.
            FilterVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each command gets Wire(this) so that it can call back into this view model's internal
        /// methods.
        /// </summary>
        private void InitializeCommands()
        {
            EditAdvancedWorklistFilterCommand = new EditAdvancedWorklistFilterCommand();
            EditAdvancedWorklistFilterCommand.Wire(this);
            NewAdvancedWorklistFilterCommand = new NewAdvancedWorklistFilterCommand();
            NewAdvancedWorklistFilterCommand.Wire(this);
            DeleteAdvancedWorklistCommand = new DeleteAdvancedWorklistCommand();
            DeleteAdvancedWorklistCommand.Wire(this);
            CloseAdvancedWorklistCommand = new CloseAdvancedWorklistCommand();
            CloseAdvancedWorklistCommand.Wire(this);
            SaveFilterChangesCommand = new SaveFilterChangesCommand();
            SaveFilterChangesCommand.Wire(this);
            CancelFilterChangesCommand = new CancelFilterChangesCommand();
            CancelFilterChangesCommand.Wire(this);
        }

        /// <summary>
        /// Requires a non-null CurrentWorklist. An empty name shows a prompt and leaves the tab in
        /// edit mode. On success the candidate is appended to the list. When an existing worklist
        /// was being edited, the original is removed so the clone replaces it, now at the end of
        /// the list. When a new worklist was being created, the previous one stays.
        /// </summary>
        internal void SaveFilterChanges()
        {
            if (string.IsNullOrEmpty(CurrentWorklist.WorklistName))
            {
			    MessageBox.Show(Strings.FillInWorklistName);
                return;
            }

            AdvancedWorklists.Add(CurrentWorklist);

            if (_lastWorklist != null)
            {
                if (!_creatingNew)
                {
                    AdvancedWorklists.Remove(_lastWorklist);
                    _lastWorklist = null;
                }
            }

            _creatingNew = false;

            // OldName reads Header before it is updated below, so receivers get the tab's previous
            // name next to the saved worklist.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.NewAdvancedWorklistCreated, new FilterWorklistUpdate
            {
                Worklist = CurrentWorklist,
                OldName = Header
            });

            Header = CurrentWorklist.WorklistName;
            FilterVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Drops the edited candidate and reselects the worklist that was current before. If a new
        /// worklist was started with none selected, this sets CurrentWorklist to null and the
        /// header keeps its last value. Listeners are told about the restored filter set.
        /// </summary>
        internal void CancelFilterChanges()
        {
            CurrentWorklist = _lastWorklist;
            NotifyActiveFilterSetChanged();

            _lastWorklist = null;
            FilterVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Always sends a list, which is empty when no worklist is selected. Filters whose Enabled
        /// flag is off are left out.
        /// </summary>
        public void NotifyActiveFilterSetChanged()
        {
            var test = new List<FilterListViewModel>();

            if (_currentWorklist != null)
            {
                test = GetActiveFilters();
            }

            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ActiveFilterSetChanged, test);
        }

        /// <summary>
        /// Asks for confirmation first. On Yes, colleagues are notified before the worklist leaves
        /// the list. CurrentWorklist is not changed here.
        /// </summary>
        internal void DeleteWorklist()
        {
            if (_currentWorklist != null)
            {
                var result = MessageBox.Show(string.Format(Strings.DeleteWorklistWarning, _currentWorklist.WorklistName), 
                                                Strings.DeleteWorklist, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.Yes)
                {
                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.WorklistRemoved, _currentWorklist);
                    AdvancedWorklists.Remove(_currentWorklist);
                }
            }
        }

        /// <summary>
        /// Passes this tab so receivers of WorklistTabClosed know which one closed.
        /// </summary>
        public void CloseWorklist()
        {
            FilterMediator.Instance.NotifyColleagues(FilterMessages.WorklistTabClosed, this);
        }

        /// <summary>
        /// Requires a selected worklist. Edits go to a clone, so CancelFilterChanges can return to
        /// the untouched original. Automation ids are refreshed because the rows now belong to a
        /// new object.
        /// </summary>
        internal void EditAdvancedWorklist()
        {
            _lastWorklist = CurrentWorklist;
            CurrentWorklist = _lastWorklist.Clone();

            NotifyActiveFilterSetChanged();

            FilterVisibility = Visibility.Visible;

            SetupAutomationIds();
        }

        /// <summary>
        /// A new worklist starts with two rows. The first is enabled and cannot be deleted. The
        /// second is disabled and can be deleted. The previous worklist is kept in _lastWorklist
        /// for cancel, and _creatingNew stops a later save from removing it.
        /// </summary>
        internal void NewAdvancedWorklist(string worklistName)
        {
            _lastWorklist = CurrentWorklist;
            _creatingNew = true;

            CurrentWorklist = new AdvancedWorklist 
            {
                WorklistName = worklistName,
                FilterSet = new ObservableCollection<CustomQueryItem>
                {
                    new CustomQueryItem
                    {
                        CanBeDeleted = false,
                        Filter = new CustomQueryFilterViewModel(true)
                        {
                            Enabled = true
                        }
                    },
                    new CustomQueryItem
                    {
                        CanBeDeleted = true,
                        Filter = new CustomQueryFilterViewModel(true)
                        {
                            Enabled = false
                        }
                    }
                }
            };

            NotifyActiveFilterSetChanged();
            FilterVisibility = Visibility.Visible;
            SetupAutomationIds();
        }

        /// <summary>
        /// The base size of 220 covers two rows, and each extra row adds 65. For example, 4 rows
        /// give 220 + 2 × 65 = 350, and the panel height sent is 110 + 350 = 460 while visible.
        /// When collapsed it is always 110. Assumes the worklist's FilterSet is not null.
        /// </summary>
        public void UpdateCustomFilterSize()
        {
            const double startingWithBirthDateFilterSize = 220d;
            double customSize = startingWithBirthDateFilterSize;

            if(CurrentWorklist != null)
            {
                var val = CurrentWorklist.FilterSet.Count - 2;

                if(val > 0)
                {
                    customSize += val * 65d;
                }
            }

            FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterHeightChanged, 
                    FilterVisibility == Visibility.Visible ? 110d + customSize : 110d);
        }

        /// <summary>
        /// Returns null when there is no worklist or row set. Otherwise it returns a possibly empty
        /// list holding only rows that are both enabled and have filter data.
        /// </summary>
        public override FilterQueryInfo GatherQueryInformation()
        {
            if ((_currentWorklist != null) && (_currentWorklist.FilterSet != null))
            {
                var queryInfo = new FilterQueryInfo
                {
                    FilterDictionaries = new List<FilterData>()
                };

                foreach (var customQueryItem in _currentWorklist.FilterSet)
                {
                    if (customQueryItem.Filter.Enabled && customQueryItem.Filter.HasFilterData)
                    {
                        queryInfo.FilterDictionaries.Add(customQueryItem.Filter.GetFilterValues());
                    }
                }

                return queryInfo;
            }

            return null;
        }

        /// <summary>
        /// True when any row's filter equals the given list. The comparison uses Equals on each row
        /// filter cast to FilterListViewModel.
        /// </summary>
        public override bool HasFilterList(FilterListViewModel filterList)
        {
            if ((_currentWorklist != null) && (_currentWorklist.FilterSet != null))
            {
                return _currentWorklist.FilterSet.Any((customQueryItem) =>
                {
                    return (customQueryItem.Filter as FilterListViewModel).Equals(filterList);
                });
            }

            return false;
        }

        /// <summary>
        /// Unlike GatherQueryInformation, this includes enabled rows even when they hold no filter
        /// data.
        /// </summary>
        public override List<FilterListViewModel> GetActiveFilters()
        {
            var filters = new List<FilterListViewModel>();

            if ((_currentWorklist != null) && (_currentWorklist.FilterSet != null))
            {
                filters.AddRange(_currentWorklist.FilterSet.Where(customFilter => customFilter.Filter.Enabled).Select(customFilter => customFilter.Filter));
            }

            return filters;
        }

        /// <summary>
        /// Pairs entries with rows by index and stops at the shorter of the two. A disabled row
        /// still uses up its entry. For example, 3 entries, 2 rows and row 1 disabled update only
        /// row 0. Any update triggers SaveFilterChanges, which commits the worklist, notifies
        /// colleagues and collapses the panel.
        /// </summary>
        public override void SetFilterData(List<FilterData> filterList)
        {
            if (CurrentWorklist != null)
            {
                var index = 0;
                var changed = false;
               
                for (; index < filterList.Count && index < CurrentWorklist.FilterSet.Count; ++index)
                {
                    if (CurrentWorklist.FilterSet[index].Filter.Enabled)
                    {
                        changed = true;
                        CurrentWorklist.FilterSet[index].Filter.UpdateFiltersFromDictionary(filterList[index], true);
                    }
                }

                if(changed)
                {
                    SaveFilterChanges();
                }
            }
        }

        /// <summary>
        /// Looks for the first worklist whose name matches exactly (case-sensitive) and selects it.
        /// If none matches, the tab takes the name and starts a new worklist in edit mode. It
        /// assumes AdvancedWorklists is set.
        /// </summary>
        public void SetWorklist(string workListName)
        {
            var wasFound = false;

            foreach(var w in _advancedWorklists)
            {
                if(w.WorklistName == workListName)
                {
                    wasFound = true;
                    CurrentWorklist = w;
                    NotifyActiveFilterSetChanged();
                    break;
                }
            }

            if(!wasFound)
            {
                Header = workListName;
                NewAdvancedWorklist(workListName);
            }
        }

        /// <summary>
        /// Each row's prefix is the header, "Filter" and the row's position. A tab named "ER" gets
        /// "ERFilter0", "ERFilter1", and so on. The prefixes go stale if the header or rows change
        /// later without this being called again.
        /// </summary>
        public void SetupAutomationIds()
        {
            if (CurrentWorklist != null)
            {
                var count = 0;

                foreach (var query in CurrentWorklist.FilterSet)
                {
                    var lineNum = count++;
                    var automationPrefix = string.Format("{0}Filter{1}", Header, lineNum);
                    query.AutomationPrefix = automationPrefix;
                }
            }
        }
    }
}
