/*
 * Base for the study browser's filter tabs. It provides bindable header, width, visibility and
 * template name properties, each raising PropertyChanged only on an actual change. Header changes
 * are also announced on FilterMediator. Subclasses supply the filter contract: building query
 * data, taking filter data and custom date ranges, and reporting which filter lists they hold or
 * have active.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq.Expressions;
using CustomFilterData = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs
{
    public abstract class FilterTabBase : NotifyPropertyObject
    {
        #region Public Properties

        /// <summary>
        /// Protected so subclass constructors can set the initial header without raising any
        /// notification.
        /// </summary>
        protected string _header;
        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    RaisePropertyChanged(() => Header);

                    // A rename made while StudyBrowserIncomingMediator is processing an incoming
                    // message is not announced again as FilterTabNameChanged. The local
                    // PropertyChanged is still raised.
                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                        FilterMediator.Instance.NotifyColleagues(FilterMessages.FilterTabNameChanged, this);
                }
            }
        }

        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        private Visibility _visible;
        public Visibility Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    RaisePropertyChanged(() => Visible);
                }
            }
        }

        private string _templateName;
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                if (_templateName != value)
                {
                    _templateName = value;
                    RaisePropertyChanged(() => TemplateName);
                }
            }
        }
#endregion

        protected FilterTabBase()
        {
            Visible = Visibility.Visible;
        }

        /// <summary>
        /// An implementation may return null when it has nothing to query; the custom query tab
        /// does. displaySetIndex in the custom setters selects a row in multi-row tabs, and
        /// single-filter tabs ignore it.
        /// </summary>
        public abstract FilterQueryInfo GatherQueryInformation();
        public abstract void SetFilterData(List<FilterData> filterList);
        public abstract void SetCustomTimeSpanFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex);
        public abstract void SetCustomBirthDateFilter(CustomFilterData.CustomTimeSpan customTimeSpan, int displaySetIndex);
        public abstract bool HasFilterList(FilterListViewModel filterList);
        public abstract List<FilterListViewModel> GetActiveFilters();
    }
}
