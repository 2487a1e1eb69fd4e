/*
 * Provides a bindable status-bar entry for one data source. The icon, tooltip, name and enabled
 * flag each raise a change notification only when the new value differs from the old. Each
 * instance creates its own sizing object in the constructor. A plain integer user value is carried
 * without notification.
 */
using System.Linq.Expressions;
using Meltavex.Pacs.StudyBrowserView.Models;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.StatusBar
{
    public class DataSourceStatus : NotifyPropertyObject
    {
        private string _dataSourceStatusIcon;
        public string DataSourceStatusIcon
        {
            get { return _dataSourceStatusIcon; }
            set
            {
                // String inequality here is ordinal and case-sensitive, so reassigning an
                // identical string raises nothing.
                if (_dataSourceStatusIcon != value)
                {
                    _dataSourceStatusIcon = value;
                    RaisePropertyChanged(() => this.DataSourceStatusIcon);
                }
            }
        }

        private string _tooltip;
        public string Tooltip
        {
            get { return _tooltip; }
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    RaisePropertyChanged(() => this.Tooltip);
                }
            }
        }

        private string _dataSourceName;
        public string DataSourceName
        {
            get { return _dataSourceName; }
            set
            {
                if (_dataSourceName != value)
                {
                    _dataSourceName = value;
                    RaisePropertyChanged(() => this.DataSourceName);
                }
            }
        }

        private bool _enabled;
        /// <summary>
        /// Starts false, so a newly built status reads as disabled until Enabled is set.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(() => this.Enabled);
                }
            }
        }

        public CurrentSizes CurrentSizes { get; set; }

        public DataSourceStatus()
        {
            CurrentSizes = new CurrentSizes();
        }

        /// <summary>
        /// Auto-property: changing it raises no notification, so bound views keep the old value
        /// until they re-read it.
        /// </summary>
        public int DataSourceUser { get; set; }
    }
}
