using System;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// System User
    /// </summary>
    public class SystemUser : Person<Int32>
    {
        #region ==================================================[ Constructors ]==
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public SystemUser()
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public SystemUser(String first, String last) : base(first, last)
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="id">ID of the user</param>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public SystemUser(Int32 id, String first, String last) : base(id, first, last)
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="id">ID of the user</param>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        /// <param name="userName">User Name</param>
        public SystemUser(Int32 id, String first, String last, String userName) : base(id, first, last)
        {
            // The user name is assigned after the base constructor has set the ID and names.
            this.UserName = userName;
        }
        #endregion

        #region ====================================================[ Properties ]==
        private String m_username;
        /// <summary>
        /// Gets/sets the user name
        /// </summary>
        public String UserName
        {
            get { return m_username; }
            set
            {
                // Comparing with CurrentCulture means that reassigning an equal user name raises
                // no notification.
                if (!String.Equals(value, m_username, StringComparison.CurrentCulture))
                {
                    m_username = value;
                    OnPropertyChanged("UserName");
                }
            }
        }
        #endregion

        #region =======================================================[ Methods ]==
        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public override bool Equals(Object obj) { return this.Equals(obj as SystemUser); }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(SystemUser obj)
        {
            // Person.Equals is false for null, so obj is known to be non-null inside the block
            // below.
            var bIsEqual = base.Equals(obj);
            if (bIsEqual)
            {
                // A reference match skips the user name test. Otherwise the user names are
                // compared case-sensitively under the current culture, and two null names count as
                // equal.
                if (!(bIsEqual = (ReferenceEquals(this, obj))))
                    bIsEqual = String.Compare(this.UserName, obj.UserName, false) == 0;
            }
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves the hash code of this object
        /// </summary>
        /// <returns>The hash code of this object</returns>
        public override int GetHashCode() { return base.GetHashCode(); }
        #endregion

        #region ================================================[ Equality Operators ]==
        /// <summary>
        /// Equality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of equality</param>
        /// <param name="rhs">Right hand side of equality</param>
        /// <returns>True if lhs is equal to rhs, false otherwise</returns>
        public static bool operator ==(SystemUser lhs, SystemUser rhs)
        {
            // ReferenceEquals keeps the null checks from calling this operator again. A null lhs
            // equals only a null rhs.
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = ReferenceEquals(rhs, null);
            else
                bIsEqual = lhs.Equals(rhs);
            return bIsEqual;
        }

        /// <summary>
        /// Inequality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of inequality</param>
        /// <param name="rhs">Right hand side of inequality</param>
        /// <returns>True if lhs is NOT equal to rhs, false if they ARE equal</returns>
        public static bool operator !=(SystemUser lhs, SystemUser rhs)
        {
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = !ReferenceEquals(rhs, null);
            else
                bIsEqual = !lhs.Equals(rhs);
            return bIsEqual;
        }
        #endregion
    }
}
