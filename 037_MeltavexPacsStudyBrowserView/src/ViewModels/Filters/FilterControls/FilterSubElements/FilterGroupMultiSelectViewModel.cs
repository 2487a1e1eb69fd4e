/*
 * Backs a multi-select filter group: a list of options, each tied to this group when added, with
 * every pass over the list taken under one private lock. The current selection is turned into a
 * comma-joined display string and a pipe-joined value string. SetSelectedItems parses a value
 * string back into checked options. The SelectedItem setter works as a click that toggles one
 * option. OnAllOptionSelected and OnNonAllOptionSelected keep the "select all" option and the
 * specific options mutually exclusive. NotifySelectedValuesChanged passes the pipe string to the
 * parent list. GetFilterInfo and InitFromFilterInfo save and restore visibility, width and
 * selection.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Resources;
using System.Text;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements
{
    public class FilterGroupMultiSelectViewModel : FilterObjectBase
    {
        /// <summary>
        /// NotifySelectedValuesChanged maps these names onto StudyFilterType by name. A member with
        /// no same-named StudyFilterType never sends selection changes.
        /// </summary>
        public enum FilterGroupTypes
        {
            None,
            DataSources,
            Modalities,
            PatientGroup,
            Statuses,
            HasKeyImages,
            IsTeachingFile,
            HasReport,
            HasNotes,
            Priority,
            ProcedureStatus,
            Facilities,
            Physician,
            OrganSystem,
            AnatomicLocation,
            PathologicCategory,
            Difficulty,
            Quality,
            IsStudyOfInterest,
            PreliminaryReadResult,
        }

        /// <summary>
        /// Collection of filter options to show in list box
        /// (to be populated when filter tab is opened)
        /// </summary>
        public ObservableCollection<FilterGroupOption> OptionList { get; set; }

        /// <summary>
        /// Type of the filter for this group, used to issue query updated message
        /// to Desktop with query parameters
        /// </summary>
        public FilterGroupTypes FilterGroupType { get; set; }

        /// <summary>
        /// If true, will automatically add the "Select All" option to the list
        /// </summary>
        public bool AddDefaultSelectAllOption { get; set; }

        /// <summary>
        /// If true, a clear option will automatically be added as the top element with the "Clear checked" option below it 
        /// In the case it is true each option will automatically respond to the clearing of the values and does not need to 
        /// be given parameters specifying how to respond.
        /// This is false if you would just like to clear all options.
        /// </summary>
        public bool AddClearChecked { get; set; }

        /// <summary>
        /// If true, the list will be sorted alphabetically, otherwise the order in which items are added is preserved
        /// </summary>
        public bool SortContents { get; set; }

        /// <summary>
        /// Indicates if this filter applies to DICOM data sources
        /// </summary>
        public bool SupportsDICOM { get; set; }

        /// <summary>
        /// The _optionListLock field initializer runs before this body, so the lock object already
        /// exists here. By default the group adds select-all and clear-checked options, sorts, and
        /// applies to DICOM sources.
        /// </summary>
        public FilterGroupMultiSelectViewModel()
        {
            lock (_optionListLock)
            {
                OptionList = new ObservableCollection<FilterGroupOption>();
            }
            AddDefaultSelectAllOption = true;
            AddClearChecked = true;
            SortContents = true;
            SupportsDICOM = true;
        }

        /// <summary>
        /// The list receives a new FilterGroupOption built from the argument with this group as its
        /// owner, so the instance passed in is not the one stored.
        /// </summary>
        public void Add(FilterGroupOption filterGroupOption)
        {
            lock (_optionListLock)
            {
                OptionList.Add(new FilterGroupOption(filterGroupOption, this));
            }
        }

        /// <summary>
        /// The options are copied and then sorted outside the lock. The collection is then cleared
        /// and refilled, which raises a change event for each item. Sort order comes from
        /// FilterGroupOption's own comparison.
        /// </summary>
        public void Sort()
        {
            List<FilterGroupOption> list;
            lock (_optionListLock)
            {
                list = OptionList.ToList();
            }
            list.Sort();  // Depends on IComparable interface being set for FilterGroupOption to produce alpha sort
            lock (_optionListLock)
            {
                OptionList.Clear();
                foreach (var option in list)
                {
                    OptionList.Add(option);
                }
            }
        }

        /// <summary>
        /// Produces the group type, two spaces, then each option as name(checked) or
        /// name(unchecked) followed by ", ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append(FilterGroupType);
            result.Append(":  ");
            lock (_optionListLock)
            {
                foreach (var option in OptionList)
                {
                    result.Append(option.OptionName);
                    result.Append(string.Format("({0})", option.Selected ? "checked" : "unchecked"));
                    result.Append(", ");
                }
            }
            return result.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Every select-all option ends up selected and every other option unselected. Each option
        /// is assigned only when its value differs, so options already in the target state go
        /// through no setter.
        /// </summary>
        public void Reset()
        {
            lock (_optionListLock)
            {
                foreach (FilterGroupOption option in OptionList)
                {
                    if (option.IsSelectAllOption)
                    {
                        if (!option.Selected)
                        {
                            option.Selected = true;  // Although echoing the ctor, this will cause an OptionSelected call and thus a query refresh
                        }
                    }
                    else
                    {
                        if (option.Selected)
                        {
                            option.Selected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// String to display showing summary of current selection.
        /// </summary>
        public string DisplayValues
        {
            // The loop walks a snapshot of the list. As soon as a selected option named
            // Strings.All is met, the result is just that name. Otherwise the names of selected
            // options, skipping the clear-all entry, are joined with ", ": CT and MR selected
            // gives "CT, MR". An exception is logged and whatever was built so far is returned.
            get
            {
                string displayValues = string.Empty;
                try
                {
                    lock (_optionListLock)
                    {
                        foreach (var option in OptionList.ToList())
                        {
                            if (option.Selected && !option.ClearAllOption)
                            {
                                if (option.OptionName == Strings.All)
                                {
                                    return Strings.All;
                                }
                                if (string.IsNullOrEmpty(displayValues))
                                {
                                    displayValues = option.OptionName;
                                }
                                else
                                {
                                    displayValues += ", ";
                                    displayValues += option.OptionName;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("Error getting display valuesfor filter: {0}", ex.Message));
                }
                return displayValues;
            }
        }

        /// <summary>
        /// Names of selected options are joined with "|": CT and MR gives "CT|MR", and nothing
        /// selected gives an empty string, never null. Unlike DisplayValues, null entries are
        /// skipped but clear-all options are not. Meeting "All" replaces any names gathered so far
        /// with "All" and ends the loop.
        /// </summary>
        public string SelectedValues
        {
            get
            {
                string selectedValues = string.Empty;
                try
                {
                    lock (_optionListLock)
                    {
                        foreach (FilterGroupOption option in OptionList.ToList())
                        {
                            if (option != null && option.Selected)
                            {
                                if (option.OptionName == Strings.All)
                                {
                                    selectedValues = Strings.All;
                                    break;  // Source of problem: don't do this for anything but "All"!
                                }
                                if (!string.IsNullOrEmpty(selectedValues))  // add the pipe symbol after the first, only show those selected my the user, empty string if none
                                {
                                    selectedValues += "|";
                                }
                                selectedValues += option.OptionName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("Error getting selected values for filter: {0}", ex.Message));
                }
                return selectedValues;
            }
        }

        /// <summary>
        /// A null list leaves the selection untouched. Otherwise every option is first unchecked,
        /// then for each pipe-separated name the first option with exactly that name is checked.
        /// "CT|MR" checks CT and MR, unknown names are ignored, and "" checks only an option with
        /// an empty name.
        /// </summary>
        public void SetSelectedItems(string delimitedOptionList)
        {
            if (delimitedOptionList == null)
            {
                return;
            }
            lock (_optionListLock)
            {
                foreach (var option in OptionList)
                {
                    option.SetSelected(false, true);  // Clear all -- don't process
                }
            }
            foreach (string name in delimitedOptionList.Split('|'))
            {
                lock (_optionListLock)
                {
                    foreach (var option in OptionList)
                    {
                        if (option.OptionName == name)
                        {
                            option.SetSelected(true, true);
                            break;
                        }
                    }
                }
            }

            // The organ-system group lets the parent list react only after the whole new selection
            // is applied.
            if (FilterGroupType == FilterGroupTypes.OrganSystem)
            {
                ParentListView.HandleOrganSystemChange();
            }

            RaisePropertyChanged(() => DisplayValues);  // Update display with new values
        }

        /// <summary>
        /// Notify desktop to update search query with new parameters
        /// </summary>
        public void NotifySelectedValuesChanged()
        {
            // No message is sent while an incoming message is being processed, when there is no
            // parent list, when FilterGroupType has no matching StudyFilterType name, or for data
            // sources.
            string selectedOptions = SelectedValues;
            if (selectedOptions != null)
            {
                StudyFilterType filterType;
                if (Enum.TryParse(FilterGroupType.ToString(), out filterType))
                {
                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage && ParentListView != null  && filterType != StudyFilterType.DataSources)
                    {
                        ParentListView.OnMultiSelectComboValueChanged(new FilterChangedData
                        {
                            FilterData = new FilterInfo
                            {
                                FilterValue = selectedOptions,
                                Type = filterType
                            },
                            ChangeType = FilterChangedData.ChangeOriginationType.SelectionChange
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Assigning an option acts as a click: it toggles that option's Selected, and the backing
        /// field is reset to null so the list shows no highlighted row. The same option can then be
        /// clicked again. Because the field is null after every assignment, the ReferenceEquals
        /// check only stops repeated null assignments.
        /// </summary>
        public FilterGroupOption SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                if (!ReferenceEquals(_selectedItem, value))
                {
                    if (value != null)
                    {
                        value.Selected = !value.Selected;  // Toggle
                    }
                    _selectedItem = null;  // Don't preselect
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }
        private FilterGroupOption _selectedItem;

        /// <summary>
        /// Guards every pass over OptionList in this class.
        /// </summary>
        private object _optionListLock = new object();

        public void OnAllOptionSelected()
        {
            // Choosing "select all" unchecks every specific option, through Reset.
            Reset();
        }

        /// <summary>
        /// Choosing a specific option unchecks the first selected select-all option found.
        /// </summary>
        public void OnNonAllOptionSelected()
        {
            lock (_optionListLock)
            {
                foreach (FilterGroupOption option in OptionList)
                {
                    if (option.IsSelectAllOption && option.Selected)
                    {
                        option.Selected = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Source options are appended to the existing list, which is not cleared first. The
        /// source's visibility, width and pipe selection are then applied through a FilterInfo
        /// round trip, so the copied options get the source's checked state.
        /// </summary>
        public void CopyValues(FilterGroupMultiSelectViewModel sourceFilterGroup)
        {
            if (sourceFilterGroup != null)
            {
                lock (_optionListLock)
                {
                    foreach (FilterGroupOption option in sourceFilterGroup.OptionList)
                    {
                        OptionList.Add(new FilterGroupOption(option, this));
                    }
                }
                InitFromFilterInfo(sourceFilterGroup.GetFilterInfo());
            }
        }


        /// <summary>
        /// FilterValue is the pipe string from SelectedValues. Type comes from the base FilterType,
        /// not from FilterGroupType.
        /// </summary>
        public FilterInfo GetFilterInfo()
        {
            FilterInfo filterInfo = new FilterInfo
            {
                Visible = Visible,
                Width = Width,
                FilterValue = SelectedValues,
                Type = FilterType,
            };
            return filterInfo;
        }

        /// <summary>
        /// A stored width under 40 falls back to 130, so 0 from never-saved info becomes 130. A
        /// null FilterValue keeps the current selection.
        /// </summary>
        public void InitFromFilterInfo(FilterInfo filterInfo)
        {
            Visibility = filterInfo.Visible ? Visibility.Visible : Visibility.Collapsed;
            Width = filterInfo.Width;
            if (Width < 40)
            {
                Width = 130;
            }
            SetSelectedItems(filterInfo.FilterValue);
        }

        public bool ClearOnNextAdd = false;  // Used when group is constructed dynamically from DICOM patient list

        /// <summary>
        /// The clear methods below pass true as the second argument of SetSelected, the same call
        /// SetSelectedItems uses when clearing. None of them raises a DisplayValues change;
        /// UpdateDisplayValues does that.
        /// </summary>
        public void ClearAllValues()
        {
            lock (_optionListLock)
            {
                foreach (var option in OptionList)
                {
                    option.SetSelected(false, true);
                }
            }
        }
        public void ClearAllValuesExceptSelectAll()
        {
            lock (_optionListLock)
            {
                foreach (var option in OptionList)
                {
                    if (!option.IsSelectAllOption)
                    {
                        option.SetSelected(false, true);
                    }
                }
            }
        }

        public void ClearSelectAllOption()
        {
            lock (_optionListLock)
            {
                foreach (var option in OptionList)
                {
                    if (option.IsSelectAllOption)
                    {
                        option.SetSelected(false, true);
                    }
                }
            }
        }

        public void UpdateDisplayValues()
        {
            RaisePropertyChanged(() => DisplayValues);
        }
    }
}
