/*
 * A list of hanging protocol definitions with element-wise deep cloning and order-insensitive
 * content equality. The == and != operators handle a null left operand and then route through that
 * equality.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class HangingProtocolDefinitionSequence : List<HangingProtocolDefinition>, ICloneable
    {
        public HangingProtocolDefinitionSequence Clone()
        {
            HangingProtocolDefinitionSequence sequence = new HangingProtocolDefinitionSequence();
            foreach (HangingProtocolDefinition protocol in this)
            {
                // Each definition is cloned through its own Clone, so the copy shares no
                // definition objects.
                sequence.Add(protocol.Clone());
            }

            return sequence;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as HangingProtocolDefinitionSequence);
        }

        private bool Equals(HangingProtocolDefinitionSequence obj)
        {
            // List<T> does not override Equals, so this is reference equality, and the same
            // instance yields true at once.
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // The counts must match, and containment is checked through
                // HangingProtocolDefinition's Equals. Order is ignored and duplicates are not
                // matched one to one, so [a, a, b] equals [a, b, b].
                result = this.Count == obj.Count;
                if (result)
                {
                    foreach (HangingProtocolDefinition definition in obj)
                    {
                        if (!this.Contains(definition))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            
            return result;
        }

        public static bool operator ==(HangingProtocolDefinitionSequence lhs, HangingProtocolDefinitionSequence rhs)
        {
            bool result = false;
            // Casting to object keeps the null test off this operator.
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

        public static bool operator !=(HangingProtocolDefinitionSequence lhs, HangingProtocolDefinitionSequence rhs)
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
    }
}
