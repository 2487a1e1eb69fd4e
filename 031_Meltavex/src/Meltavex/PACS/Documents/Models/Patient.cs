using System;

namespace Meltavex.Pacs.Documents.Models
{
    /// <summary>
    /// Represents the patient object
    /// </summary>
    public class Patient : Person<string>
    {
        #region ==================================================[ Constructors ]==
        /// <summary>
        /// Parameterless Constructor
        /// </summary>
        public Patient()
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public Patient(String first, String last) : base(first, last)
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="id">ID of the person</param>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        public Patient(String id, String first, String last) : base(id, first, last)
        {
        }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        /// <param name="id">ID of the person</param>
        /// <param name="first">First name</param>
        /// <param name="last">Last name</param>
        /// <param name="patientGroup">The patient group (i.e. VIP)</param>
        public Patient(String id, String first, String last, String patientGroup) : base(id, first, last)
        {
            // The group is set after the base constructor, so the ID and name notifications fire
            // before the PatientGroup notification.
            this.PatientGroup = patientGroup;
        }
        #endregion

        #region ====================================================[ Properties ]==
        private String m_patientGroup;
        /// <summary>
        /// Gets/sets the patient group (i.e. VIP)
        /// </summary>
        public String PatientGroup
        {
            get { return m_patientGroup; }
            set
            {
                // Comparing with CurrentCulture means that assigning an equal group raises no
                // PropertyChanged.
                if (!String.Equals(value, m_patientGroup, StringComparison.CurrentCulture))
                {
                    m_patientGroup = value;
                    OnPropertyChanged("PatientGroup");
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
        public override bool Equals(Object obj) { return this.Equals(obj as Patient); }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(Patient obj)
        {
            // Person.Equals returns false for null, so obj is known to be non-null inside the
            // block below.
            var bIsEqual = base.Equals(obj);
            if (bIsEqual)
            {
                // A reference match skips the group test. Otherwise the groups are compared
                // case-sensitively under the current culture, and two null groups count as equal.
                if (!(bIsEqual = (ReferenceEquals(this, obj))))
                    bIsEqual = String.Compare(PatientGroup, obj.PatientGroup, false) == 0;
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
        public static bool operator ==(Patient lhs, Patient rhs)
        {
            // ReferenceEquals avoids recursing into this operator. A null lhs equals only a null
            // rhs.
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
        public static bool operator !=(Patient lhs, Patient rhs)
        {
            // This is the exact negation of operator ==, with the same null handling.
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
