using System;

namespace Meltavex.Security
{
    /// <summary>
    /// A user account of the PACS server.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public int UserID { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The product whose licence let the user log in.
        /// </summary>
        public string AuthorizingProduct { get; set; }

        /// <summary>
        /// True for the limited use user a viewer started without a login runs as.
        /// </summary>
        public bool IsLimitedUse { get; set; }
    }
}
