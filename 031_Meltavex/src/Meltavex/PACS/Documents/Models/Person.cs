using System;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Base class for Person objects
    /// </summary>
    public class Person<ID_TYPE> : PersonName
    {
        #region ==================================================[ Constructors ]==
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public Person()
        {
            // Every constructor sets DateOfBirth to DateTime.MinValue, so two persons without a
            // known birth date compare as equal.
            this.DateOfBirth = DateTime.MinValue;
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public Person(String first, String last) : base(first, last)
        {
            this.DateOfBirth = DateTime.MinValue;
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="id">ID of the person</param>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public Person(ID_TYPE id, String first, String last) : base(first, last)
        {
            this.DateOfBirth = DateTime.MinValue;
            this.ID = id;
        }
        #endregion

        #region ====================================================[ Properties ]==
        private ID_TYPE m_id;
        /// <summary>
        /// Gets/sets the ID of this person
        /// </summary>
        public ID_TYPE ID
        {
            get { return m_id; }
            set
            {
                // The static object.Equals handles null IDs and boxed value-type IDs such as
                // Int32, so reassigning an equal ID raises no notification.
                if (!Equals(value, m_id))
                {
                    m_id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        private PersonGender m_gender;
        /// <summary>
        /// Gets/sets the gender of this person
        /// </summary>
        public PersonGender Gender
        {
            get { return m_gender; }
            set
            {
                if (value != m_gender)
                {
                    m_gender = value;
                    OnPropertyChanged("Gender");
                }
            }
        }

        private DateTime m_dob;
        /// <summary>
        /// Gets/sets the date of birth of this person
        /// </summary>
        public DateTime DateOfBirth
        {
            get { return m_dob; }
            set
            {
                if (value != m_dob)
                {
                    m_dob = value;
                    OnPropertyChanged("DateOfBirth");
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
        public override bool Equals(Object obj) { return this.Equals(obj as Person<ID_TYPE>); }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(Person<ID_TYPE> obj)
        {
            var bIsEqual = base.Equals(obj);
            // The person-specific fields are compared only after the names match. The null test
            // goes through the operator, which uses ReferenceEquals.
            if (bIsEqual && obj != null)
            {
                // ID, Gender and DateOfBirth must all match in addition to the first and last
                // names.
                bIsEqual = Equals(this.ID, obj.ID) &&
                            this.Gender == obj.Gender &&
                            this.DateOfBirth == obj.DateOfBirth;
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
        public static bool operator ==(Person<ID_TYPE> lhs, Person<ID_TYPE> rhs)
        {
            // This operator is null-safe. A null lhs equals only a null rhs, and a non-null lhs
            // delegates to Equals.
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
        public static bool operator !=(Person<ID_TYPE> lhs, Person<ID_TYPE> rhs)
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
