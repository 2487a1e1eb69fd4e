/*
 * Models one checkable entry in a multi-select filter group and keeps the group in step when it
 * changes. Setting Selected through the property runs the group's side effects: a clearing step
 * chosen by this option's role, yes/no exclusivity in a yes/no group, then notifications that the
 * selection and display changed. SetSelected changes the flag without touching the group, and
 * CompareTo orders clear-all options first, then select-all, then names.
 */
using System;
using System.Globalization;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements
{
    public class FilterGroupOption : NotifyPropertyObject, IComparable
    {
        /// <summary>
        /// Stays null for options built with the default constructor, which turns off every group
        /// callback in Selected and OnCheckStateChanged.
        /// </summary>
        private readonly FilterGroupMultiSelectViewModel _parent;
        private bool _clearAllOption ;
        private string _optionName;
        private bool _selected;        

        public Visibility CheckBoxVisible
        {
            get 
            { 
                return (ClearAllOption ? Visibility.Collapsed : Visibility.Visible);
            }
        }

        /// <summary>
        /// Changing this also raises CheckBoxVisible, which is derived from it, so a bound checkbox
        /// collapses or reappears with it.
        /// </summary>
        public bool ClearAllOption
        {
            get
            {
                return _clearAllOption;
            }
            set
            {                
                if (_clearAllOption != value)
                {
                    _clearAllOption = value;
                    RaisePropertyChanged(() => ClearAllOption);
                    RaisePropertyChanged(() => CheckBoxVisible);
                }
            }
        }

        public bool IsSelectAllOption { get; set; }
        public bool SendMessageOption { get; set; }

        public string OptionName { get { return _optionName; }
            set
            {
                if (_optionName != value)
                {
                    _optionName = value;
                    RaisePropertyChanged(() => OptionName);
                }
            }
        }

        public FilterGroupOption()
        {
            _parent = null;
            _selected = false;
            ClearAllOption = false;
            IsSelectAllOption = false;
            SendMessageOption = false;
        }

        /// <summary>
        /// Copies the option's state and attaches it to the given group; the selection is written
        /// to the field, so no group callbacks run while copying.
        /// </summary>
        public FilterGroupOption(FilterGroupOption filterGroupOption, FilterGroupMultiSelectViewModel parent)
        {
            _parent = parent;
            _optionName = filterGroupOption._optionName;
            _selected = filterGroupOption._selected;
            ClearAllOption = filterGroupOption.ClearAllOption;
            IsSelectAllOption = filterGroupOption.IsSelectAllOption;
            SendMessageOption = filterGroupOption.IsSelectAllOption;
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                    if (_parent != null )
                    {
                        // Exactly one clearing step runs, chosen by role: a clear-all option
                        // clears all values, a select-all option clears everything else, and any
                        // other option drops the select-all choice; this happens on unchecking as
                        // well as checking.
                        if(_clearAllOption)
                        {
                            _parent.ClearAllValues();
                        }
                        else if (IsSelectAllOption)
                        {
                            _parent.ClearAllValuesExceptSelectAll();
                        }
                        else 
                        {
                            _parent.ClearSelectAllOption();
                        }                        

                        // Example: checking Yes in a yes/no group first drops All, then unchecks
                        // No, and only then do the two notifications below report the final state.
                        var yesNoFilter = _parent as FilterYesNoGroupMultiSelect;
                        if (yesNoFilter!= null)
                        {
                            yesNoFilter.EnsureYesNoIsMutuallyExclusive(this);
                        }

                        _parent.NotifySelectedValuesChanged();
                        _parent.UpdateDisplayValues();
                    }
                }
            }
        }

        /// <summary>
        /// Separate from Selected: tells the group whether a select-all or an ordinary option was
        /// checked, and broadcasts ComboCheckStateChanged only when the group's type is not None.
        /// </summary>
        public void OnCheckStateChanged()
        {
            if (_parent != null)
            {
                if (IsSelectAllOption)
                {                
                    _parent.OnAllOptionSelected();
                }
                else
                {
                    _parent.OnNonAllOptionSelected();
                }

                if (_parent.FilterGroupType != FilterGroupMultiSelectViewModel.FilterGroupTypes.None)
                {
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.ComboCheckStateChanged, this);
                }
            }

        }

        /// <summary>
        /// Sets the flag with no group side effects; raiseUIEvent controls only whether bindings
        /// are told.
        /// </summary>
        public void SetSelected(bool value, bool raiseUIEvent)
        {
            _selected = value;
            if (raiseUIEvent)
            {
                RaisePropertyChanged(() => Selected);
            }
        }

        /// <summary>
        /// Example: a clear-all option against a select-all one returns -1, and two ordinary
        /// options compare by name ignoring case in the current culture, so 'ct' and 'CT' return 0;
        /// anything else, null included, compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            var filterGroupOption = obj as FilterGroupOption;
            if (filterGroupOption != null)
            {
                if (ClearAllOption && !filterGroupOption.ClearAllOption)
                {
                    return -1;
                }

                if (!ClearAllOption && filterGroupOption.ClearAllOption)
                {
                    return 1;
                }

                if (IsSelectAllOption && !filterGroupOption.IsSelectAllOption)
                {
                    return -1;
                }

                if (!IsSelectAllOption && filterGroupOption.IsSelectAllOption)
                {
                    return 1;
                }

                return String.Compare(OptionName, filterGroupOption.OptionName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
            }   

            return 0;         
        }
    }
}
