/*
 * Holds read-write settings for listing stat studies, including an integer day count for emphasis.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IQuerySettingsData
    {
        bool AlwaysShowStatStudies { get; set; }
        bool StatStudiesOnTop { get;set; }
        int DaysToEmphasizeStatStudies { get; set; }
    }
}
