/*
 * Returns the current patient studies filters as a list.
 */
using System.Collections.Generic;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IPatientStudiesFilterSetContainer
    {
        List<PatientStudiesFilter> GetCurrentFilters();
    }
}
