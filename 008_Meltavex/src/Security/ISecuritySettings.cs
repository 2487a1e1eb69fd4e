namespace Meltavex.Security
{
    /// <summary>
    /// Security settings the server gives before a user has logged in.
    /// </summary>
    public interface ISecuritySettings
    {
        PreAuthorizationInfo GetPreAuthorizationInfo(string machineName, bool includeAutoLogin);
    }
}
