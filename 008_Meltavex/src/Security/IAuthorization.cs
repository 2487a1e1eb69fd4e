namespace Meltavex.Security
{
    /// <summary>
    /// Gives the permissions of the logged in user.
    /// </summary>
    public interface IAuthorization
    {
        PermissionSet GetPermissions();
    }
}
