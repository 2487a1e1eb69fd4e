/*
 * Holds two read-write parameter format strings for reports.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IReportsData
    {
        string StudyReportsParameterFormat { get; set; }
        string ReportManagerParameterFormat { get; set; }
    }
}
