/*
 * Describes one filter of a display set: a selector attribute, an operator, an attribute-presence
 * rule and an image-plane flag. The defaults are MemberOf and Ignore, and the selector is created
 * on first read. Clone deep-copies the selector, and Equals compares all four members, the
 * selector by content through its == operator.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class FilterOperation : Model, ICloneable
    {
        private SelectorAttribute _selectorAttribute;

        public FilterOperation()
        {
            this.Operator = FilterByOperator.MemberOf;
            this.FilterByAttributePresence = FilterByAttributePresence.Ignore;
        }

        public bool FilterByImagePlane { get; set; }
        public FilterByAttributePresence FilterByAttributePresence { get; set; }
        public SelectorAttribute SelectorAttribute
        {
            get
            {
                if(_selectorAttribute == null)
                {
                    // Created on first read; assigning null makes the next read create a fresh,
                    // empty selector.
                    _selectorAttribute = new SelectorAttribute();
                }

                return _selectorAttribute;
            }
            set
            {
                // Unlike the DisplaySet properties, this setter raises no change notification.
                if(_selectorAttribute != value)
                {
                    _selectorAttribute = value;
                }
            }
        }
        public FilterByOperator Operator { get; set; }

        public FilterOperation Clone()
        {
            // The selector is cloned, so the copy does not share its values list with this
            // operation.
            return new FilterOperation
                       {
                           FilterByImagePlane = this.FilterByImagePlane,
                           FilterByAttributePresence = this.FilterByAttributePresence,
                           SelectorAttribute = this.SelectorAttribute.Clone(),
                           Operator = this.Operator
                       };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as FilterOperation);
        }

        private bool Equals(FilterOperation obj)
        {
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // SelectorAttribute's == compares the attribute, VR, value number and values in
                // order.
                result = ((this.FilterByImagePlane == obj.FilterByImagePlane) &&
                          (this.FilterByAttributePresence == obj.FilterByAttributePresence) &&
                          (this.SelectorAttribute == obj.SelectorAttribute) &&
                          (this.Operator == obj.Operator));
            }

            return result;
        }

        public static bool operator ==(FilterOperation lhs, FilterOperation rhs)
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

        public static bool operator !=(FilterOperation lhs, FilterOperation rhs)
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
            // Reading SelectorAttribute here may create it; its hash is XORed with the operator's
            // numeric value.
            return (this.SelectorAttribute.GetHashCode() ^ (int)this.Operator);
        }
    }
}
