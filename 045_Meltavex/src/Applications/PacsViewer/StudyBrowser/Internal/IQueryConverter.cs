/*
 * Converts study browser filter data into a patient studies filter.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Internal
{
    using Meltavex.PACS.Services;

    public interface IQueryConverter
    {
        PatientStudiesFilter Generate(FilterData filter);
    }
}
