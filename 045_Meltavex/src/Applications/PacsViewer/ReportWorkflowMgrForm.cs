/*
 * Opens report workflow manager pages in the default browser for the given data sources. For a
 * single source the constructor does the work itself: it launches that source's URL, or throws
 * ApplicationException when the source is not NovaPacs or has no report manager URL. For several
 * sources it fills a checklist instead. Open hands the checked entries to a background thread,
 * which launches each URL in turn, reports per-entry failures and then closes the form. Each URL
 * joins the integration point's base address with a parameter string whose [TICKET] and [USER]
 * placeholders are filled from the data source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Applications.PacsViewer
{
    public partial class ReportWorkflowMgrForm : Form
    {
        public ReportWorkflowMgrForm(DataSource[] selectedDataSources)
        {
            InitializeComponent();
            SetupWorkflowURLs(selectedDataSources);
        }

        /// <summary>
        /// The checked entries are copied into a new list, which becomes the background thread's
        /// only argument.
        /// </summary>
        private void Openbtn_Click(object sender, EventArgs e)
        {
            List<ReportWorkflowMgr> selectedMgrs = new List<ReportWorkflowMgr>();

            foreach (ReportWorkflowMgr mgr in listchkbxAvailableSources.CheckedItems)
                selectedMgrs.Add(mgr);

            new System.Threading.Thread(OpenReportWorkflowMgrs) { IsBackground = true, Name = "Report Workflow Manager" } .Start(selectedMgrs);
        }

        private void SetupWorkflowURLs(DataSource[] selectedDataSources)
        {
            listchkbxAvailableSources.DisplayMember = "SourceName";
            // Single-source path: no checklist is filled, and this branch either returns after the
            // launch attempt or throws.
            if (selectedDataSources.Length == 1)
            {
                DataSource dataSource = selectedDataSources[0];
                if (dataSource.Type == DataSource.SourceType.NovaPacs)
                {
                    string rptMgrURL = GetReportMgrURL(dataSource);
                    if (!string.IsNullOrEmpty(rptMgrURL))
                    {
                        ReportWorkflowMgr rptWorkflowMgr = new ReportWorkflowMgr(dataSource, rptMgrURL);
                        string url = ReplaceURLPlaceHolders(rptWorkflowMgr);
                        if (!string.IsNullOrEmpty(url))
                        {
                            System.Diagnostics.Process.Start(url);
                        }
                        return;
                    }
                }
                // Reached when the single source is not NovaPacs or has no URL; ShowReportManager
                // matches this message text to show its not-configured notice.
                throw new ApplicationException(Strings.ReportManagerNotConfiguredError);
            }

            // Non-NovaPacs sources are left out; NovaPacs sources without a URL are still listed,
            // with their display name extended by a not-configured note.
            foreach (DataSource datasource in selectedDataSources)
            {
                if (datasource.Type == DataSource.SourceType.NovaPacs)
                {
                    string rptMgrURL = GetReportMgrURL(datasource);
                    ReportWorkflowMgr rptWorkflowMgr = new ReportWorkflowMgr(datasource, rptMgrURL);

                    if (string.IsNullOrEmpty(rptMgrURL))
                    rptWorkflowMgr.SourceName = string.Format(Strings.R_ReportWorkflowMgrForm0001, rptWorkflowMgr.SourceName, Strings.ReportManagerNotConfigured);
                    
                    listchkbxAvailableSources.Items.Add(rptWorkflowMgr);
                }  
            }

		}

        /// <summary>
        /// Runs on the background thread started by Openbtn_Click; a failing entry is reported and
        /// the loop moves on to the next one.
        /// </summary>
        private void OpenReportWorkflowMgrs(object selectedMgrs)
        {
            foreach (ReportWorkflowMgr rptMgr in (List<ReportWorkflowMgr>)selectedMgrs)
            {
                try
                {
                    string url = ReplaceURLPlaceHolders(rptMgr);
                    if (string.IsNullOrEmpty(url))
                        throw new Exception(Strings.ReportManagerNotConfigured);

                    System.Diagnostics.Process.Start(url);
                    // Waits three seconds after each launch before starting the next.
                    System.Threading.Thread.Sleep(3000);
                }
                catch (Exception e)
                {
                    // An empty URL throws with the not-configured text, which selects the
                    // not-configured error message; any other exception gets the general report
                    // manager error.
                    if (e.Message.Equals(Strings.ReportManagerNotConfigured, StringComparison.InvariantCultureIgnoreCase))
                        App.Instance.ShowError(rptMgr.DataSource, string.Format(Strings.ReportManagerNotConfigured, rptMgr.DataSource.SourceName), null, e);
                    else
                        App.Instance.ShowError(rptMgr.DataSource, string.Format(Strings.ReportManagerError, rptMgr.DataSource.SourceName), null, e);
                }
            }

            Close();
        }

        /// <summary>
        /// [TICKET] gets an authentication ticket only for NovaPacs sources and is blanked
        /// otherwise; [USER] gets the source's user name. The filled parameters are then joined to
        /// the manager's base URL through a resource format string.
        /// </summary>
        private string ReplaceURLPlaceHolders(ReportWorkflowMgr currentRptWorkFlowMgr)
        {
            StringBuilder url = new StringBuilder(currentRptWorkFlowMgr.DataSource.GetMeltavexServiceInterface<IReportsData>().ReportManagerParameterFormat);
            url.Replace("[TICKET]", (currentRptWorkFlowMgr.DataSource.Type == DataSource.SourceType.NovaPacs ? AuthenticationHelper.GetAuthenticationTicket(currentRptWorkFlowMgr.DataSource.AuthToken).ToString() : ""));
            url.Replace("[USER]", currentRptWorkFlowMgr.DataSource.UserName);

            return string.Format(Strings.R_ReportWorkflowMgrForm0002, currentRptWorkFlowMgr.ReportManagerURL, url.ToString());
        }

        private string GetReportMgrURL(DataSource datasource)
        {
            // Returns null when no integration point matches the source's IP address or its URL is
            // empty; callers treat null as not configured.
            IntegrationPoint ip = datasource.GetBestIntegrationPoint(datasource.IPAddress);
            if (ip != null && !string.IsNullOrEmpty(ip.ReportManagerURL))
                return ip.ReportManagerURL;

            return null;
        }
    }

    /// <summary>
    /// Checklist entry for one data source; the list displays SourceName, which is copied from the
    /// data source so it can carry the not-configured note without renaming the source itself.
    /// </summary>
    class ReportWorkflowMgr: CheckBox
    {
        public ReportWorkflowMgr(DataSource dataSource, string reportMgrURL)
        {
            DataSource = dataSource;
            ReportManagerURL = reportMgrURL;
            SourceName = dataSource.SourceName;
        }
     
        public string ReportManagerURL { get; set; }
        public string SourceName { get; set; }
        public DataSource DataSource { get; set; }
        
    }
}
