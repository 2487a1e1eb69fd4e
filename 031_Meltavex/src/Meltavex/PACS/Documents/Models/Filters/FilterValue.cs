using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.Documents.Models.Filters
{
    /// <summary>
    /// One selectable entry of a Filter. Name is what the UI shows, Value is what goes into the
    /// query, and IncludeValueInQuery marks it as selected. The owning Filter listens to
    /// PropertyChanged on each value to keep its selection rules.
    /// </summary>
    public sealed class FilterValue : Model
    {
        #region ==================================================[ Private Fields ]==
        private String m_name;
        private Object m_value;
        private Boolean m_include;
        #endregion

        #region ======================================================[ Properties ]==
        /// <summary>
        /// Gets/sets the display value of this object, as it appears in the UI
        /// </summary>
        public String Name
        {
            get { return m_name; }
            set
            {
                if (!String.Equals(value, m_name, StringComparison.CurrentCulture))
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets/sets the value of this object, as it was intended to appear in the search query (SQL, URL, etc.)
        /// </summary>
        public Object Value
        {
            get { return m_value; }
            set
            {
                // Value is typed Object, so this is a reference comparison. Assigning a newly
                // boxed copy of an equal number or string still raises PropertyChanged("Value");
                // the same instance does not.
                if (value != m_value)
                {
                    m_value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets/sets a boolean indicating whether or not this value should be included as part of the search query
        /// </summary>
        public Boolean IncludeValueInQuery
        {
            get { return m_include; }
            set
            {
                if (value != m_include)
                {
                    m_include = value;
                    // The owning Filter reacts to this name: on true it may deselect other values,
                    // and on false it may re-include the default value.
                    OnPropertyChanged("IncludeValueInQuery");
                }
            }
        }
        #endregion

        #region =========================================================[ Methods ]==
        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public override bool Equals(Object obj)
        {
            return this.Equals(obj as FilterValue);
        }

        /// <summary>
        /// Equality overload
        /// </summary>
        /// <param name="obj">Other object to compare to</param>
        /// <returns>True if equal, false if not</returns>
        public bool Equals(FilterValue obj)
        {
            var bIsEqual = base.Equals(obj);
            // Field comparison runs only when base.Equals has not already matched. A null argument
            // yields whatever base.Equals returns for null.
            if (!bIsEqual && obj != null)
            {
                bIsEqual = string.Equals(this.Name, obj.Name, StringComparison.CurrentCulture) &&
                            this.Value == obj.Value &&
                            this.IncludeValueInQuery == obj.IncludeValueInQuery;
            }
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves the hash code of this object
        /// </summary>
        /// <returns>The hash code of this object</returns>
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Overloaded string representation of this object
        /// </summary>
        /// <returns>String representation of this object</returns>
        public override String ToString()
        {
            return String.Format("FilterValue<{0}>",Name);
        }
        #endregion

        #region ================================================[ Equality Operators ]==
        /// <summary>
        /// Equality Operator
        /// </summary>
        /// <param name="lhs">Left hand side of equality</param>
        /// <param name="rhs">Right hand side of equality</param>
        /// <returns>True if lhs is equal to rhs, false otherwise</returns>
        public static bool operator ==(FilterValue lhs, FilterValue rhs)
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
        public static bool operator !=(FilterValue lhs, FilterValue rhs)
        {
            // Mirrors operator == so that != is always its exact negation, including when either
            // side is null.
            var bIsEqual = false;
            if (ReferenceEquals(lhs, null))
                bIsEqual = !ReferenceEquals(rhs, null);
            else
                bIsEqual = !lhs.Equals(rhs);
            return bIsEqual;
        }

        /// <summary>
        /// Retrieves a 32-bit integer representing the hash code of this object
        /// </summary>
        /// <returns>A 32-bit integer representing the hashcode of this object</returns>
        protected override int GenerateHashCode()
        {
            // Name and Value hashes are XORed. An empty Name or a null Value contributes
            // base.GenerateHashCode() instead, so a value with neither set hashes to 0.
            return (!String.IsNullOrEmpty(Name) ? Name.GetHashCode() : base.GenerateHashCode()) ^
                   (Value != null ? Value.GetHashCode() : base.GenerateHashCode());
        }
        #endregion
    }
}
