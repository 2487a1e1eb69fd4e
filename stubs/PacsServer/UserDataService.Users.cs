// The PACS server's user data service (UserData), continued: its one user (UserDataService.cs), as
// the teaching file dialog asks for the signed-in user by ID. Other members are refused.
using System;
using Meltavex.Security;

namespace Meltavex.Stubs.PacsServer
{
    public partial class UserDataService : IUserData
    {
        private readonly string _userName;

        public UserDataService(string userName)
        {
            _userName = userName;
        }

        /// <summary>
        /// The server's one user has ID 1 (AuthenticationService); other IDs are no user.
        /// </summary>
        public UserInfo GetUser(int userId)
        {
            return userId == 1 ? new UserInfo { UserID = 1, UserName = _userName } : null;
        }

        int? IUserData.GetUserID(string userName) { throw new NotSupportedException(); }
        UserInfo[] IUserData.GetUsers(UserFilter filter) { throw new NotSupportedException(); }
        UserInfo[] IUserData.GetUsersByRoleGroup(string roleGroup) { throw new NotSupportedException(); }
        RoleInfo[] IUserData.GetRoles() { throw new NotSupportedException(); }
        void IUserData.ValidatePassword(int userId, string password) { throw new NotSupportedException(); }
        void IUserData.UpdatePassword(int userId, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        DateTime[] IUserData.GetProfilesArchiveDates(int userId) { throw new NotSupportedException(); }
        string IUserData.GetArchivedProfile(int userId, DateTime archiveDate) { throw new NotSupportedException(); }
    }
}
