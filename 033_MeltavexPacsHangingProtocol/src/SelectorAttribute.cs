using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol
{
    using Meltavex.Common.DicomData;

    /// <summary>
    /// Description of a Selector Attribute object
    /// </summary>
    public class SelectorAttribute : ICloneable
    {
        /// <summary>
        /// The three lists start as null and are created on first read through their getters, so
        /// code in this class must go through the properties and not the fields.
        /// </summary>
        private List<object> mAttributeValues;
        private List<uint> mSelectorSequencePointer;
        private List<uint> mSelectorSequencePointerItems;
        private uint mAttribute;
        private VR mAttributeVR;
        private uint mValueNumber;

        /// <summary>
        /// Constructor. Creates an empty object
        /// </summary>
        public SelectorAttribute()
        {
            Attribute = 0;
            AttributeVR = VR.NA;
            ValueNumber = 0;
        }

        /// <summary>
        /// The 32-bit tag id
        /// </summary>
        public uint Attribute
        {
            get { return mAttribute; }
            set { mAttribute = value; }
        }

        /// <summary>
        /// The name of the attribute
        /// </summary>
        public string AttributeTagName
        {
            get
            {
                VrDictionary.Tags tag;
                // The decimal tag number is parsed as an enum member, so a name comes back only
                // when a member has that exact value. The standard dictionary is tried first, then
                // the private one, and the hex form is used when neither has it.
                if (Enum.TryParse(Attribute.ToString(), out tag))
                {
                    return tag.ToString();
                }

                PrivateDictionary.Tags privTag;
                if (Enum.TryParse(Attribute.ToString(), out privTag))
                {
                    return privTag.ToString();
                }

                return AttributeTagInHex;
            }
        }

        /// <summary>
        /// The hexadecimal display of the tag
        /// </summary>
        public string AttributeTagInHex
        {
            get
            {
                // Padding keeps the full eight digits, so 0x10 shows as "0x00000010".
                return "0x" + Attribute.ToString("X").PadLeft(8, '0');
            }
        }

        /// <summary>
        /// The VR of the attribute
        /// </summary>
        public VR AttributeVR
        {
            get { return mAttributeVR; }
            set { mAttributeVR = value; }
        }

        /// <summary>
        /// The values of the attribute
        /// </summary>
        public List<object> AttributeValues
        {
            get
            {
                if (mAttributeValues == null)
                {
                    mAttributeValues = new List<object>();
                }
                return mAttributeValues;
            }
        }

        /// <summary>
        /// The number of Values the attribute is expected to have
        /// </summary>
        public uint ValueNumber
        {
            get { return mValueNumber; }
            set { mValueNumber = value; }
        }

        /// <summary>
        /// A list of pointers to a specific selector sequence in an object set
        /// </summary>
        public List<uint> SelectorSequencePointer
        {
            get
            {
                if (mSelectorSequencePointer == null)
                {
                    mSelectorSequencePointer = new List<uint>();
                }
                return mSelectorSequencePointer;
            }
        }

        /// <summary>
        /// A list of pointers to selector sequence items in this object
        /// </summary>
        public List<uint> SelectorSequencePointerItems
        {
            get
            {
                if (mSelectorSequencePointerItems == null)
                {
                    mSelectorSequencePointerItems = new List<uint>();
                }
                return mSelectorSequencePointerItems;
            }
        }

        #region  ICloneable methods

        /// <summary>
        /// Create a deep clone of this object
        /// </summary>
        /// <returns>An independent copy of this object</returns>
        public SelectorAttribute Clone()
        {
            SelectorAttribute result = new SelectorAttribute();

            result.Attribute = this.Attribute;
            result.AttributeVR = this.AttributeVR;
            result.ValueNumber = this.ValueNumber;
            // New lists are made so that later edits to either object's lists do not reach the
            // other. The values in AttributeValues are copied by reference.
            result.mAttributeValues = new List<object>(this.AttributeValues);
            result.mSelectorSequencePointer = new List<uint>(this.SelectorSequencePointer);
            result.mSelectorSequencePointerItems = new List<uint>(this.SelectorSequencePointerItems);
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region Equality functions

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as SelectorAttribute);
        }

        /// <summary>
        /// Compare to objects for equality
        /// </summary>
        /// <param name="obj">The object to compare to this object</param>
        /// <returns>True or false</returns>
        private bool Equals(SelectorAttribute obj)
        {
            // The same reference counts as equal at once, so the field-by-field compare runs only
            // for two different objects.
            bool eq = base.Equals(obj);
            if (!eq && obj != null)
            {
                // Lists are compared in order, so the same values in a different order make the
                // objects unequal. Reading each list through its property creates it if it was
                // null, so an empty list and a never-touched list compare as equal.
                eq = (Attribute == obj.Attribute) &&
                    (AttributeVR == obj.AttributeVR) &&
                    (ValueNumber == obj.ValueNumber) &&
                    (AttributeValues.SequenceEqual(obj.AttributeValues)) &&
                    (SelectorSequencePointer.SequenceEqual(obj.SelectorSequencePointer)) &&
                    (SelectorSequencePointerItems.SequenceEqual(obj.SelectorSequencePointerItems));
            }
            return eq;
        }

        /// <summary>
        /// == comparison operator for a \c SelectorAttribute
        /// </summary>
        /// <param name="lhs">The \c SelectorAttribute to test on the left</param>
        /// <param name="rhs">The \c SelectorAttribute to test on the right</param>
        /// <returns>True, if equal, false otherwise</returns>
        public static bool operator ==(SelectorAttribute lhs, SelectorAttribute rhs)
        {
            bool result = false;
            if (Object.ReferenceEquals(lhs, null))
            {
                result = Object.ReferenceEquals(rhs, null);
            }
            else
            {
                // Equals(object) is used here, so the null check and the type test stay in one
                // place.
                result = lhs.Equals(rhs);
            }
            return result;
        }

        /// <summary>
        /// != comparison operator for a \c SelectorAttribute
        /// </summary>
        /// <param name="lhs">The \c SelectorAttribute to test on the left</param>
        /// <param name="rhs">The \c SelectorAttribute to test on the right</param>
        /// <returns>True, if not equal, false otherwise</returns>
        public static bool operator !=(SelectorAttribute lhs, SelectorAttribute rhs)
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
            // The hash is based on reference, while Equals compares by value, so two equal objects
            // can hash differently. This matters if they are used as keys in a hash-based
            // collection.
            return base.GetHashCode();
        }

        #endregion
    }
}
