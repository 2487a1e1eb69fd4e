using System;

namespace Meltavex.Security
{
    /// <summary>
    /// A role of a product; a role is known by its RoleID and ProductID together.
    /// </summary>
    [Serializable]
    public class RoleInfo
    {
        public int RoleID { get; set; }

        public int ProductID { get; set; }

        public string RoleName { get; set; }
    }
}
