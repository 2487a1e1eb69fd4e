using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Reads and changes the user accounts of the PACS server.
    /// </summary>
    public interface IUserData
    {
        UserInfo GetUser(int userId);

        /// <summary>
        /// Gets the id of the user with the given name, or null if there is none.
        /// </summary>
        int? GetUserID(string userName);

        UserInfo[] GetUsers(UserFilter filter);

        UserInfo[] GetUsersByRoleGroup(string roleGroup);

        RoleInfo[] GetRoles();

        /// <summary>
        /// Throws if the password does not meet the server's password rules.
        /// </summary>
        void ValidatePassword(int userId, string password);

        void UpdatePassword(int userId, string oldPassword, string newPassword);

        /// <summary>
        /// The dates of the user's archived preference profiles.
        /// </summary>
        DateTime[] GetProfilesArchiveDates(int userId);

        /// <summary>
        /// The preferences profile (XML) of the user archived on the given date.
        /// </summary>
        string GetArchivedProfile(int userId, DateTime archiveDate);
    }
}
