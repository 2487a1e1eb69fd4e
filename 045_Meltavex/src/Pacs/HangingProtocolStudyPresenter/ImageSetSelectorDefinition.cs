/*
 * Pairs a selector attribute with a usage flag that defaults to Match. The selector is created on
 * first read and Clone deep-copies it. Equals requires a non-null object with the same flag and a
 * selector that is equal by content.
 */
using System;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class ImageSetSelectorDefinition : ICloneable
    {
        private SelectorAttribute _selectorAttribute;

        public ImageSetSelectorDefinition()
        {
            this.UsageFlag = ImageSetSelectorUsageFlag.Match;
        }

        public ImageSetSelectorUsageFlag UsageFlag { get; set; }
        public SelectorAttribute SelectorAttribute
        {
            get
            {
                if (_selectorAttribute == null)
                {
                    _selectorAttribute = new SelectorAttribute();
                }
                return _selectorAttribute;
            }
            // Accepts null; the next read then creates a fresh, empty selector.
            set { _selectorAttribute = value; }
        }

        public ImageSetSelectorDefinition Clone()
        {
            return new ImageSetSelectorDefinition
                       {
                           UsageFlag = this.UsageFlag,
                           SelectorAttribute = this.SelectorAttribute.Clone(),
                       };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ImageSetSelectorDefinition);
        }

        private bool Equals(ImageSetSelectorDefinition obj)
        {
            // There is no base comparison, so even the same instance is equal only through these
            // member checks. The object cast keeps the null test off the overloaded operator.
            return ((object)obj != null && (this.UsageFlag == obj.UsageFlag) && (this.SelectorAttribute == obj.SelectorAttribute));
        }

        public static bool operator ==(ImageSetSelectorDefinition lhs, ImageSetSelectorDefinition rhs)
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

        public static bool operator !=(ImageSetSelectorDefinition lhs, ImageSetSelectorDefinition rhs)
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
            // This type does not derive from Model, so this is object's hash.
            return base.GetHashCode();
        }
    }
}
