using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Security
{
    /// <summary>
    /// The names of the permissions a user holds.
    /// </summary>
    [Serializable]
    public class PermissionSet
    {
        private string[] _permissions = new string[0];

        public string[] Permissions
        {
            get { return _permissions; }
            set { _permissions = value ?? new string[0]; }
        }

        /// <summary>
        /// Whether the set holds the given permission.
        /// </summary>
        public bool IsAuthorized<T>(T permission)
        {
            return _permissions.Contains(permission.ToString());
        }

        /// <summary>
        /// Throws when the set does not hold the given permission.
        /// </summary>
        public void Authorize<T>(T permission)
        {
            if (!IsAuthorized(permission))
                throw new UnauthorizedAccessException(string.Format("Permission {0} is required.", permission));
        }

        /// <summary>
        /// Adds the permissions of another set to this one.
        /// </summary>
        public void Merge(PermissionSet other)
        {
            if (other == null)
            {
                return;
            }
            _permissions = _permissions.Union(other.Permissions).ToArray();
        }
    }
}
