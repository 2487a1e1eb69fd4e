/*
 * Declares a single conversion from study-browser filter data to a patient-studies service filter.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.PACS.Services;

namespace Meltavex.PACS.Common.Filters
{
    public interface IQueryConverter
    {
        PatientStudiesFilter Generate(FilterData filter);
    }
}
