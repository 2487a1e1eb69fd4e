/*
 * Every member is virtual and forwards to App.Instance, so a subclass passed to
 * ReportURLRetriever.SetDataSourcesHelper can answer data-source lookups and permission checks
 * without the running application.
 */
using System.Collections.Generic;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using App = Meltavex.Pacs.PacsViewer.App;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging.UnitTestHelpers
{
    public class DataSourcesHelper
    {
        public virtual DataSource FindByName(string datasource)
        {
            return App.Instance.DataSources.FindByName(datasource);
        }

        public virtual IEnumerable<DataSource> MultiSourcePatientMatchingOnlineSources => App.Instance.DataSources.MultiSourcePatientMatchingOnlineSources;

        public virtual void Authorize(NovaPacsPermission permission)
        {
            App.Instance.Authorize(permission);
        }
    }
}
