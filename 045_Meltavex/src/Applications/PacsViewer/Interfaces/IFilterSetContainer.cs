/*
 * Returns the current filters as a list of Filter objects.
 */
using System.Collections.Generic;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IFilterSetContainer
    {
        List<Filter> GetCurrentFilters();
    }
}
