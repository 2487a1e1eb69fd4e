namespace Meltavex.Security
{
    /// <summary>
    /// The names the PACS server publishes its security services under.
    /// </summary>
    public enum ServiceNames
    {
        Authorization,
        UserData,
        RoleData,
        FacilityData,
        SecuritySettings,
        SecurityAuthentication
    }
}
