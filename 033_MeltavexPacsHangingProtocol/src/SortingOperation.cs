using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Description of a Sorting Operation object
    /// </summary>
    public class SortingOperation : ICloneable
    {
        /// <summary>
        /// The selector attribute starts as null and is created on first read, so the getter never
        /// returns null for an object that was never given one.
        /// </summary>
        private SelectorAttribute mSelectorAttribute;
        private SortByCategory mSortByCategory;
        private SortingDirection mSortDirection;

        /// <summary>
        /// Constructor. Creates an empty object.
        /// </summary>
        public SortingOperation()
        {
            SortByCategory = SortByCategory.NA;
            SortDirection = SortingDirection.NA;
        }

        /// <summary>
        /// The sort operation type (Lexicographic, TimeBased)
        /// </summary>
        public SortByCategory SortByCategory
        {
            get { return mSortByCategory; }
            set { mSortByCategory = value; }
        }

        /// <summary>
        /// The direction to sort (ascending, descending or chronological)
        /// </summary>
        public SortingDirection SortDirection
        {
            get { return mSortDirection; }
            set { mSortDirection = value; }
        }

        /// <summary>
        /// The \c SelectorAttribute for this operation
        /// </summary>
        public SelectorAttribute SelectorAttribute
        {
            get
            {
                if (mSelectorAttribute == null)
                {
                    mSelectorAttribute = new SelectorAttribute();
                    // A sort key is created with one expected value; a bare SelectorAttribute
                    // would start at 0.
                    mSelectorAttribute.ValueNumber = 1;
                }
                return mSelectorAttribute;
            }
            // A null value may be assigned. The next read then makes a new default attribute with
            // ValueNumber 1.
            set
            {
                // The != operator compares by value, so assigning an equal but different instance
                // keeps the old reference.
                if (mSelectorAttribute != value)
                {
                    mSelectorAttribute = value;
                }
            }
        }

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public SortingOperation Clone()
        {
            SortingOperation result = new SortingOperation
            {
                SortByCategory = this.SortByCategory,
                SortDirection = this.SortDirection,
                SelectorAttribute = this.SelectorAttribute.Clone()
            };
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region Equality and Comparison functions

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as SortingOperation);
        }

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        private bool Equals(SortingOperation obj)
        {
            bool eq = base.Equals(obj);
            if (!eq && obj != null)
            {
                eq = (SortByCategory == obj.SortByCategory) &&
                    (SortDirection == obj.SortDirection) &&
                    (SelectorAttribute == obj.SelectorAttribute);
            }
            return eq;
        }

        /// <summary>
        /// == comparison operator for a \c SortingOperation
        /// </summary>
        /// <param name="lhs">The \c SortingOperation to test on the left</param>
        /// <param name="rhs">The \c SortingOperation to test on the right</param>
        /// <returns>True, if equal, false otherwise</returns>
        public static bool operator ==(SortingOperation lhs, SortingOperation rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// != comparison operator for a \c SortingOperation
        /// </summary>
        /// <param name="lhs">The \c SortingOperation to test on the left</param>
        /// <param name="rhs">The \c SortingOperation to test on the right</param>
        /// <returns>True, if not equal, false otherwise</returns>
        public static bool operator !=(SortingOperation lhs, SortingOperation rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = !Object.ReferenceEquals(rhs, null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// Provide a hash code for this object
        /// </summary>
        /// <returns>A hash code of this object</returns>
        public override int GetHashCode()
        {
            // The hash is based on reference while Equals compares by value, so two equal
            // operations can hash differently.
            return base.GetHashCode();
        }

        #endregion
    }
}
