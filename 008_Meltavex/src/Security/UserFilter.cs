using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Selects the users <see cref="IUserData.GetUsers"/> returns.
    /// </summary>
    [Serializable]
    public class UserFilter
    {
        public int RoleID { get; set; }

        public int ProductID { get; set; }
    }
}
