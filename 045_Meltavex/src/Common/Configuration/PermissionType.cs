namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// The permission a custom tool needs. The name plus "Tools" is the user permission checked
    /// before the tool starts (AccessForwarding needs AccessForwardingTools).
    /// </summary>
    public enum PermissionType
    {
        None = 0,
        AccessForwarding = 1
    }
}
