/*
 * Names one attribute to match on or sort by, with its value representation, the value number
 * within a multi-valued attribute, and the values to match. The values list is created on first
 * read and Clone copies it into a new list. Equals compares the attribute, VR, value number and
 * the values in order, using current-culture string comparison.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public sealed class SelectorAttribute : Model, ICloneable
    {
        private List<String> _values;
        
        public SelectorAttribute()
        {
            // A new selector starts with VR.NA and value number 0; SortingOperation sets 1 on the
            // selectors it creates.
            AttributeVR = VR.NA;
            ValueNumber = 0;
        }

        public uint Attribute { get; set; }
        /// <summary>
        /// Gets or sets Value Representation of the attribute reference by
        /// Meltavex.Pacs.HangingProtocolStudyPresenter.SelectorAttribute.Attribute
        /// </summary>
        public VR AttributeVR { get; set; }
        /// <summary>
        /// Gets a List of values to be matched with the attributes in Meltavex.Pacs.HangingProtocolStudyPresenter.SelectorAttribute.Attribute property
        /// </summary>
        public List<string> Values
        {
            get
            {
                // Created on first read, so a read never returns null; assigning null makes the
                // next read create an empty list.
                if(_values == null)
                {
                    _values = new List<string>();
                }

                return _values;
            }
            set
            {
                if(_values != value)
                {
                    _values = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the number of the Value to be matched in a Multi-valued Attribute
        /// </summary>
        public uint ValueNumber { get; set; }

        public SelectorAttribute Clone()
        {
            // Values is copied into a new list holding the same strings, so adding to or removing
            // from the clone's list leaves this one untouched.
            return new SelectorAttribute
                       {
                           Attribute = this.Attribute,
                           AttributeVR = this.AttributeVR,
                           ValueNumber = this.ValueNumber,
                           Values = new List<string>(this.Values)
                       };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SelectorAttribute);
        }

        private bool Equals(SelectorAttribute obj)
        {
            bool result = base.Equals(obj);

            if (!result && obj != null)
            {
                result = ((this.Attribute == obj.Attribute) && (this.AttributeVR == obj.AttributeVR) &&
                          (this.ValueNumber == obj.ValueNumber));

                // The list comparison is skipped when both sides hold the same list object.
                if (result && this.Values != obj.Values)
                {
                    if ((this.Values == null && obj.Values != null) ||
                        (this.Values != null && obj.Values == null))
                    {
                        result = false;
                    } else if (result = (this.Values.Count == obj.Values.Count))
                    {
                        // Reached only when the counts match, because the assignment in the
                        // else-if condition set result to that check. Values then compare position
                        // by position, so ["A", "B"] and ["B", "A"] are unequal.
                        for (int i = 0; i < this.Values.Count; ++i)
                        {
                            if (!String.Equals(this.Values[i], obj.Values[i], StringComparison.CurrentCulture))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static bool operator ==(SelectorAttribute lhs, SelectorAttribute rhs)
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

        public static bool operator !=(SelectorAttribute lhs, SelectorAttribute rhs)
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
            // Reading Values may create the list; its object hash is XORed with Attribute cast to
            // int.
            return (this.Values.GetHashCode() ^ (int)this.Attribute);
        }
    }
}
