/*
 * Base model for one filter control in a filter list: it holds the filter's type, name, visibility
 * and width, and reports changes to the owning list. Width is kept at 80 or more, and TotalWidth
 * adds a splitter width of 3; both raise notifications together. Value changes are wrapped as a
 * FilterInfo inside FilterChangedData and handed to the list, and nothing is sent when no list is
 * set.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements
{
    public class FilterObjectBase : NotifyPropertyObject
    {
        public StudyFilterType FilterType;

        private int _width;
        private const int DefaultWidth = 130;

        private string _filterName;

        /// <summary>
        /// Starts Collapsed, so a filter stays hidden until something makes it visible; the setter
        /// also raises Visible, which is derived from it.
        /// </summary>
        private Visibility _visibility = Visibility.Collapsed;
        public Visibility Visibility
        {                        
            get
            {
                return _visibility;
            }
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    RaisePropertyChanged(() => Visibility);
                    RaisePropertyChanged(() => Visible);
                }
            }
        }

        public bool Visible
        {
            get
            {
                return Visibility == Visibility.Visible;
            }
        }

        public int Width
        {            
            get
            {
                return _width;
            }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    // Clamps after a change: setting 50 stores 80. The clamp runs only when the
                    // new value differs from the current one.
                    if (_width < MinWidth)
                    {
                        _width = MinWidth;
                    }
                    RaisePropertyChanged(() => Width);
                    RaisePropertyChanged(() => TotalWidth);
                }
            }
        }

        public FilterListViewModel ParentListView;

        public string FilterName
        {
            get
            {
                return _filterName;
            }
            set
            {                
                if (_filterName != value)
                {
                    _filterName = value;
                    RaisePropertyChanged(() => FilterName);
                }
            }
        }

        public CurrentColors CurrentColors { get; set; }

        public int SplitterWidth
        {
            get
            {
                return 3;
            }
        }

        public int TotalWidth
        {
            get
            {
                return Width + SplitterWidth;
            }
        }

        public int MinWidth
        {
            get { return 80; }        
        }

        public FilterObjectBase()           
        {
            Width = DefaultWidth;
            CurrentColors = new CurrentColors();
        }

        public void ChangeFilterWidth(double horizontalChange)
        {
            // Example: Width 130 and a drag of -70.6 give 130 + (int)-70.6 = 60, since the cast
            // truncates toward zero; the setter already clamps that to 80, and the next line
            // applies the same floor to newWidth, which still holds the unclamped 60.
            var newWidth = Width = Width + (int)(horizontalChange);
            Width = newWidth > MinWidth ? newWidth : MinWidth;
        }        
        
        public void SendValueChangedMessage(FilterChangedData.ChangeOriginationType changeType , StudyFilterType filterType, string newValue)
        {
            if (ParentListView != null)
            {
                var filterData = new FilterInfo()
                {
                    FilterValue = newValue,
                    Type = filterType
                };

                // The value is compared by exact text with the localized Custom label; only then
                // are the list's custom data for this type attached, and any other value removes
                // them.
                if (newValue == Strings.Custom)
                {
                    filterData.SetCustomFilterData(ParentListView.GetCustomData(filterType));
                }
                else
                {
                    filterData.RemoveCustomFilterData();
                }

                var filterChangedData = new FilterChangedData()
                {
                    TabType = ParentListView.ListTabType,
                    FilterData = filterData,
                    ChangeType = changeType,
                };

                // The list receives the change together with its own tab type and the given
                // origin.
                ParentListView.OnFilterValueChanged(filterChangedData);
            }
        }

        public void UpdateWidthData()
        {
            // Reports the current, already clamped width to the list under FilterType.
            if (ParentListView != null)
            {
                ParentListView.UpdateWidthData(FilterType, Width);
            }
        }
    }
}
