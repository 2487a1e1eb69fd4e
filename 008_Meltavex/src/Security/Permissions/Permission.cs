namespace Meltavex.Security
{
    /// <summary>
    /// Product permissions a user's PermissionSet may hold beside the NovaPacsPermission ones;
    /// PermissionSet matches them by name.
    /// </summary>
    public enum Permission
    {
        EditHardCopiesAndHanging,
        PacsViewer,
        UserAdmin
    }
}
