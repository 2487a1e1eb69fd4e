/*
 * Keeps the status bar's list of data sources in step with messages from the study browser
 * mediator. A full list message rebuilds the collection, a single status message updates, adds or
 * removes one entry by name, and a rename message relabels one entry. Each entry's tooltip is
 * derived from its icon file name on each of these paths, so it follows the icon rather than
 * arriving with the message. The view calls UpdateDisabledTextVisibility separately to show or
 * hide the disabled-text label from a context menu's item count.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar;
using Meltavex.Pacs.StudyBrowserView.Models.StatusBar;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.StatusBar
{
    public class DataSourceStatusViewModel : NotifyPropertyObject
    {
        private Visibility _disabledTextVisibility;
        public DataSourceStatusViewModel()
        {
            _disabledTextVisibility = Visibility.Collapsed;
            CurrentSizes = new CurrentSizes();
            DataSourcesStatus = new ObservableCollection<DataSourceStatus>();
            // The handlers are registered on the shared mediator instance here, so messages sent
            // before this view model is constructed are not seen.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.DataSourcesChanged, OnDataSourcesChanged);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.DataSourceStatusChanged, OnDataSourceStatusChanged);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.DataSourceNameUpdated, OnDataSourceNameChanged);
        }
        #region properties
        /// <summary>
        /// Base pack URI of the data source status icon resources in this assembly.
        /// </summary>
        public const string UriPrefix = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/";

        public ObservableCollection<DataSourceStatus> DataSourcesStatus { get; set; }
        public CurrentSizes CurrentSizes { get; set; }
        public Visibility DisabledTextVisibility
        {
            get { return _disabledTextVisibility; }
            set
            {
                // Change notification is raised only when the value actually changes.
                if (_disabledTextVisibility != value)
                {
                    _disabledTextVisibility = value;
                    RaisePropertyChanged(() => DisabledTextVisibility);
                }
            }
        }
        #endregion

        
        #region methods

        private void OnDataSourceNameChanged(object obj)
        {
            var nameChange = obj as DataSourceNameChange;
            if (nameChange != null)
            {
                // Only the first entry with the old name is renamed, and an unknown old name is
                // ignored. The tooltip is recomputed from the entry's existing icon.
                DataSourceStatus foundDataSourceStatus = DataSourcesStatus.FirstOrDefault(s => s.DataSourceName == nameChange.OldName);
                if (foundDataSourceStatus != null)
                {
                    foundDataSourceStatus.DataSourceName = nameChange.NewName;
                    UpdateTooltip(foundDataSourceStatus);
                }
            }
        }

        private void OnDataSourceStatusChanged(object obj)
        {
            var dataSourceStatus = obj as DataSourceStatus;
            if (dataSourceStatus != null)
            {
                bool found = false;
                DataSourceStatus foundDataSourceStatus = null;
                // The first entry with a matching name is handled and the loop stops. Removal
                // waits until after the loop because changing the collection while a foreach
                // enumerates it throws InvalidOperationException.
                foreach (DataSourceStatus status in DataSourcesStatus)
                {
                    if (status.DataSourceName == dataSourceStatus.DataSourceName)
                    {
                        found = true;
                        // A disabled status marks the entry for removal. An enabled one copies its
                        // icon onto the existing entry, which keeps its own object.
                        if (!dataSourceStatus.Enabled)
                        {
                            foundDataSourceStatus = status;
                        }
                        else
                        {
                            status.DataSourceStatusIcon = dataSourceStatus.DataSourceStatusIcon;
                            UpdateTooltip(status);
                        }
                        break;
                    }
                }

                // An enabled status with an unknown name is added as a new object holding only the
                // name and icon. A disabled status with an unknown name changes nothing.
                if (!found && dataSourceStatus.Enabled)
                {
                    var dataSourceStatusToAdd = new DataSourceStatus
                                                    {
                                                        DataSourceName = dataSourceStatus.DataSourceName,
                                                        DataSourceStatusIcon = dataSourceStatus.DataSourceStatusIcon
                                                    };
                    UpdateTooltip(dataSourceStatusToAdd);
                    DataSourcesStatus.Add(dataSourceStatusToAdd);
                }

                if (foundDataSourceStatus != null)
                {
                    DataSourcesStatus.Remove(foundDataSourceStatus);
                }
            }
        }

        private void UpdateTooltip(DataSourceStatus dataSourceStatus)
        {
            // Order matters: "disconnected.png" is tested before "connected.png" because it
            // contains that text. An icon matching none of the names leaves the tooltip as it was.
            if (dataSourceStatus.DataSourceStatusIcon.Contains("unavailable.png"))
            {
                dataSourceStatus.Tooltip = Strings.Unavailable;
            }
            else if (dataSourceStatus.DataSourceStatusIcon.Contains("poorconnection.png"))
            {
                dataSourceStatus.Tooltip = Strings.SlowConnection;
            }
            else if (dataSourceStatus.DataSourceStatusIcon.Contains("disconnected.png"))
            {
                dataSourceStatus.Tooltip = Strings.Disconnected;
            }
            else if (dataSourceStatus.DataSourceStatusIcon.Contains("connected.png"))
            {
                dataSourceStatus.Tooltip = Strings.Connected;
            }
            else if (dataSourceStatus.DataSourceStatusIcon.Contains("unknown.png"))
            {
                dataSourceStatus.Tooltip = Strings.UknownStatus;
            }
        }

        private void OnDataSourcesChanged(object obj)
        {
            var dataSourcesStatus = obj as DataSourcesStatus;
            if (dataSourcesStatus != null)
            {
                // The incoming statuses replace the whole collection, visited in ascending name
                // order.
                DataSourcesStatus.Clear();
                var orderBy = from s in dataSourcesStatus.Statuses orderby s.DataSourceName select s;
                foreach (DataSourceStatus dataSourceStatus in orderBy)
                {
                    // The leading slash keeps "disconnected.png" out of this branch. Connected and
                    // poor-connection sources go first whatever their Enabled flag. Because each
                    // is inserted at index 0, they end up in reverse name order: A then B gives B,
                    // A. All other sources are appended in name order, and only if enabled.
                    if (dataSourceStatus.DataSourceStatusIcon.Contains("/connected.png") ||
                        dataSourceStatus.DataSourceStatusIcon.Contains("poorconnection.png"))
                    {
                        DataSourcesStatus.Insert(0, dataSourceStatus);
                    }
                    else if (dataSourceStatus.Enabled)
                    {
                        DataSourcesStatus.Add(dataSourceStatus);
                    }
                    // The tooltip is set on every incoming status, including disabled ones that
                    // were not added.
                    UpdateTooltip(dataSourceStatus);
                }
            }
        }

        public void UpdateDisabledTextVisibility(ContextMenu disabledPopup)
        {
            // The label is shown only while the disabled-sources menu has at least one item.
            DisabledTextVisibility = disabledPopup.Items.Count == 0
                                         ? Visibility.Collapsed
                                         : Visibility.Visible;
        }

        #endregion
    }
}
