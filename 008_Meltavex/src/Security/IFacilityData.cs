namespace Meltavex.Security
{
    /// <summary>
    /// Reads the facilities the logged in user may see.
    /// </summary>
    public interface IFacilityData
    {
        FacilityInfo[] GetFacilitiesForUser();

        FacilityInfo[] GetFacilitiesForUser(FacilityFilter filter);
    }
}
