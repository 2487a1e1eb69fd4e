/*
 * A list of image set selector definitions with element-wise deep cloning and order-insensitive
 * content equality. The == and != operators handle a null left operand and then route through that
 * equality.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class ImageSetSelectorSequence : List<ImageSetSelectorDefinition>, ICloneable
    {
        public ImageSetSelectorSequence Clone()
        {
            ImageSetSelectorSequence displaySetsSequence = new ImageSetSelectorSequence();
            foreach (ImageSetSelectorDefinition displaySet in this)
            {
                // Each definition is cloned together with its selector, so the copy shares neither
                // with this list.
                displaySetsSequence.Add(displaySet.Clone());
            }
            
            return displaySetsSequence;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ImageSetSelectorSequence);
        }

        private bool Equals(ImageSetSelectorSequence obj)
        {
            // List<T> does not override Equals, so this is reference equality.
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                // Containment uses ImageSetSelectorDefinition.Equals, which compares the usage
                // flag and the selector content. Order is ignored and duplicates are not matched
                // one to one.
                result = this.Count == obj.Count;
                if (result)
                {
                    foreach (ImageSetSelectorDefinition displaySet in obj)
                    {
                        if (!this.Contains(displaySet))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public static bool operator ==(ImageSetSelectorSequence lhs, ImageSetSelectorSequence rhs)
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

        public static bool operator !=(ImageSetSelectorSequence lhs, ImageSetSelectorSequence rhs)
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
