/*
 * Design-time report view model built with base argument 0 and no other sample data.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Reports;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Reports
{
    public class DesignReportViewModel : ReportViewModel
    {
        public DesignReportViewModel() : base(0)
        {
            
        }
    }
}
