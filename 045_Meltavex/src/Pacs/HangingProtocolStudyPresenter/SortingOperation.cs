/*
 * One sort step of a display set: a category that defaults to None, a direction that defaults to
 * Increasing, and a selector attribute. The selector is created on first read with value number 1.
 * Clone deep-copies the selector, and Equals compares all three members, the selector by content.
 * The generated hash XORs the selector's hash with both enum values.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class SortingOperation : Model, ICloneable
    {
        private SelectorAttribute _selectorAttribute;

        public SortingOperation()
        {
            this.SortByCategory = SortByCategory.None;
            this.SortDirection = SortingDirection.Increasing;
        }

        public SortByCategory SortByCategory { get; set; }
        public SortingDirection SortDirection { get; set; }
        public SelectorAttribute SelectorAttribute
        {
            get
            {
                if (_selectorAttribute == null)
                {
                    _selectorAttribute = new SelectorAttribute();
                    // Set to 1 instead of the 0 a new SelectorAttribute starts with, so a lazily
                    // created sort selector refers to the first value.
                    _selectorAttribute.ValueNumber = 1;
                }

                return _selectorAttribute;
            }
            set
            {
                // No change notification is raised; assigning null makes the next read create a
                // new selector with value number 1.
                if (_selectorAttribute != value)
                {
                    _selectorAttribute = value;
                }
            }
        }

        public SortingOperation Clone()
        {
            // The selector is cloned, so the copy does not share its values list with this
            // operation.
            return new SortingOperation
                       {
                           SortByCategory = this.SortByCategory,
                           SortDirection = this.SortDirection,
                           SelectorAttribute = this.SelectorAttribute.Clone()
                       };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SortingOperation);
        }

        private bool Equals(SortingOperation obj)
        {
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // The selector is compared by content through SelectorAttribute's == operator.
                result = ((this.SortByCategory == obj.SortByCategory) && (this.SortDirection == obj.SortDirection)
                          && (this.SelectorAttribute == obj.SelectorAttribute));
            }

            return result;
        }

        public static bool operator ==(SortingOperation lhs, SortingOperation rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs == null);
            }
            else
            {
                result = lhs.Equals(rhs);
            }

            return result;
        }

        public static bool operator !=(SortingOperation lhs, SortingOperation rhs)
        {
            bool result = false;
            if ((object)lhs == null)
            {
                result = ((object)rhs != null);
            }
            else
            {
                result = !lhs.Equals(rhs);
            }

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected override int GenerateHashCode()
        {
            // Reading SelectorAttribute here may create it before its hash is taken.
            return (this.SelectorAttribute.GetHashCode() ^ (int)this.SortByCategory ^ (int)this.SortDirection);
        }
    }
}
