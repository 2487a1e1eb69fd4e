/*
 * Supplies the status bar's data source list with four sample sources, one per status icon:
 * ArchiveA connected, ArchiveB poor connection, ArchiveC disconnected and Local unknown.
 */
using Meltavex.Pacs.StudyBrowserView.Models.StatusBar;
using Meltavex.Pacs.StudyBrowserView.ViewModels.StatusBar;
using System.Collections.ObjectModel;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.StatusBar
{
    /// <summary>
    /// Used for design data for the data source status view
    /// </summary>
    public class DesignDataSourceStatusViewModel : DataSourceStatusViewModel
    {
        public DesignDataSourceStatusViewModel()
        {
            // The collection order fixes the order of the four entries, ArchiveA first and Local
            // last.
            DataSourcesStatus = new ObservableCollection<DataSourceStatus>()
            {
                new DataSourceStatus()
                {
                    // Each icon is a WPF pack URI string that points at a PNG resource inside the
                    // StudyBrowserView assembly. The image only resolves if that file is built
                    // into that assembly as a resource.
                    DataSourceStatusIcon = @"pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/connected.png",
                    DataSourceName = "ArchiveA"
                },
                new DataSourceStatus()
                {
                   DataSourceStatusIcon = @"pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/poorconnection.png",
                   DataSourceName = "ArchiveB"
                },
                new DataSourceStatus()
                {
                   DataSourceStatusIcon = @"pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/disconnected.png",
                   DataSourceName = "ArchiveC"
                },
                new DataSourceStatus()
                {
                   DataSourceStatusIcon = @"pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/unknown.png",
                   DataSourceName = "Local"
                },
            };
        }
    }
}
