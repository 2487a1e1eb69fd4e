/*
 * Base for registry keys that compare by value. Subclasses supply Equals(ModelProviderKey) and a
 * matching GetHashCode, and the Object overload and both operators route to that one method. The
 * operators handle null themselves: two nulls are equal, one null is unequal, and otherwise the
 * left operand's Equals decides.
 */
using System;

namespace Meltavex.Pacs.Documents.Interfaces
{
    public abstract class ModelProviderKey
    {
        #region Methods

        public abstract Boolean Equals(ModelProviderKey obj);


        public override Boolean Equals(Object obj)
        {
            return Equals(obj as ModelProviderKey);
        }


        /// <summary>
        /// Reference-based unless a subclass overrides it.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
        #region Operator Overloads

        public static Boolean operator ==(ModelProviderKey lhs, ModelProviderKey rhs)
        {
            Boolean equal = false;

            if (ReferenceEquals(lhs, null))
            {
                equal = ReferenceEquals(rhs, null);
            }
            else
            {
                equal = lhs.Equals(rhs);
            }

            return equal;
        }

        public static Boolean operator !=(ModelProviderKey lhs, ModelProviderKey rhs)
        {
            Boolean unequal = false;

            if (ReferenceEquals(lhs, null))
            {
                unequal = !ReferenceEquals(rhs, null);
            }
            else
            {
                unequal = !lhs.Equals(rhs);
            }

            return unequal;
        }

        #endregion
    }
}
