using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Represents a persons name
    /// </summary>
    public class PersonName : Model
    {
        #region ==================================================[ Constructors ]==
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public PersonName()
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public PersonName(String first, String last)
        {
            // Assigning through the properties raises FirstName and LastName change notifications
            // during construction.
            this.FirstName = first;
            this.LastName = last;
        }
        #endregion

        #region ====================================================[ Properties ]==
        private String m_first;
        /// <summary>
        /// Gets/sets the first name
        /// </summary>
        public String FirstName
        {
            get { return m_first; }
            set
            {
                // Comparing with CurrentCulture means a change that is equal under the current
                // culture raises no notification.
                if (!String.Equals(value, m_first, StringComparison.CurrentCulture))
                {
                    m_first = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        private String m_last;
        /// <summary>
        /// Gets/sets the last name
        /// </summary>
        public String LastName
        {
            get { return m_last; }
            set
            {
                if (!String.Equals(value, m_last, StringComparison.CurrentCulture))
                {
                    m_last = value;
                    OnPropertyChanged("LastName");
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
        public override bool Equals(Object obj) { return this.Equals(obj as PersonName); }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(PersonName obj)
        {
            var bIsEqual = false;
            if (obj != null)
            {
                // A reference match short-circuits the check. Otherwise both names are compared
                // case-sensitively under the current culture. Two null names compare as equal.
                if (!(bIsEqual = (ReferenceEquals(this, obj))))
                    bIsEqual = String.Compare(this.FirstName, obj.FirstName, false) == 0 &&
                                String.Compare(this.LastName, obj.LastName, false) == 0;
            }
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves the hash code of this object
        /// </summary>
        /// <returns>The hash code of this object</returns>
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        ///     Retrieves the person name in first name last name format
        /// </summary>
        /// <returns>The person name in first name last name format</returns>
        public String ToFirstNameLastNameString()
        {
            // No space is added when the first name is empty. "John"/"Smith" gives "John Smith",
            // and null/"Smith" gives "Smith".
            var sSeparator = String.IsNullOrEmpty(this.FirstName) ? String.Empty : " ";
            return String.Format("{0}{1}{2}", this.FirstName, sSeparator, this.LastName);
        }

        /// <summary>
        /// Retrieves the person name in last name, first name format
        /// </summary>
        /// <returns>The person name in last name, first name format</returns>
        public String ToLastNameFirstNameString()
        {
            // The comma is added only when a last name exists. "Smith"/"John" gives "Smith, John",
            // and null/"John" gives "John".
            var sSeparator = String.IsNullOrEmpty(this.LastName) ? String.Empty : ", ";
            return String.Format("{0}{1}{2}", this.LastName, sSeparator, this.FirstName);
        }

        /// <summary>
        /// Retrieves the string representation of this object
        /// </summary>
        /// <returns>The string representation of this object</returns>
        public override String ToString() { return this.ToLastNameFirstNameString(); }
        #endregion

        #region ================================================[ Equality Operators ]==
        /// <summary>
        /// Equality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of equality</param>
        /// <param name="rhs">Right hand side of equality</param>
        /// <returns>True if lhs is equal to rhs, false otherwise</returns>
        public static bool operator ==(PersonName lhs, PersonName rhs)
        {
            // ReferenceEquals is used so that the null checks do not recurse into this operator. A
            // null lhs equals only a null rhs.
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
        public static bool operator !=(PersonName lhs, PersonName rhs)
        {
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = !ReferenceEquals(rhs, null);
            else
                bIsEqual = !lhs.Equals(rhs);
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves the hash code of this object
        /// </summary>
        /// <returns>A generated hash code for this object</returns>
        protected override int GenerateHashCode()
        {
            // The first and last name hashes are XORed. An empty part uses base.GenerateHashCode()
            // in its place.
            return ((String.IsNullOrEmpty(this.FirstName)) ? base.GenerateHashCode() : this.FirstName.GetHashCode()) ^
                    ((String.IsNullOrEmpty(this.LastName)) ? base.GenerateHashCode() : this.LastName.GetHashCode());
        }
        #endregion
    }
}
