using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Selects the facilities <see cref="IFacilityData.GetFacilitiesForUser(FacilityFilter)"/> returns;
    /// an empty filter selects them all.
    /// </summary>
    [Serializable]
    public class FacilityFilter
    {
    }
}
