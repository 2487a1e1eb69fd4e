namespace Meltavex.Security
{
    /// <summary>
    /// Reads the roles of the PACS server.
    /// </summary>
    public interface IRoleData
    {
        RoleInfo[] GetRoles();
    }
}
