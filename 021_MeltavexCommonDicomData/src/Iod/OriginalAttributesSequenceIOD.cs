/*
 * Wraps a sequence element that records earlier attribute values: where they came from, when and
 * by which system they were changed, why, and a nested modified-attributes sequence. It derives
 * from SQIOD and works on the sequence element e rather than on an element list. The same class
 * serves both the outer original-attributes sequence and the nested modified-attributes sequence.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for OriginalAttributesSequence.
	/// </summary>
	public sealed class OriginalAttributesSequenceIOD : SQIOD
	{
        public OriginalAttributesSequenceIOD()
            : base(VrDictionary.Tags.OriginalAttributesSequence) 
		{
		}

        public OriginalAttributesSequenceIOD(Element e)
            : base(e)
		{
            if ((object)e == null) throw new ArgumentNullException("e");
            // Both tags are accepted because ModifiedAttributesSequence below wraps its nested
            // element in this same class; any other tag throws ApplicationException.
            if (e.Tag != VrDictionary.Tags.OriginalAttributesSequence && e.Tag != VrDictionary.Tags.ModifiedAttributesSequence) throw new ApplicationException("Invalid Element for Original_Attributes_Sequence");
		}

		public string SourceofPreviousValues
		{
			get
			{
				return GetString(VrDictionary.Tags.SourceOfPreviousValues);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// The source of previous values and the modifying system are LO strings, while the
				// modification reason below is CS.
				SetString(VrDictionary.Tags.SourceOfPreviousValues, VR.LO, value);
			}
		}

		public DateTime AttributeModificationDatetime
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.AttributeModificationDatetime); 
			}
			set
			{
				SetDateTime(VrDictionary.Tags.AttributeModificationDatetime, value); 
			}
		}

		public string ModifyingSystem
		{
			get
			{
				return GetString(VrDictionary.Tags.ModifyingSystem);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ModifyingSystem, VR.LO, value);
			}
		}

		public string ReasonfortheAttributeModification
		{
			get
			{
				return GetString(VrDictionary.Tags.ReasonForTheAttributeModification);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ReasonForTheAttributeModification, VR.CS, value);
			}
		}

		public OriginalAttributesSequenceIOD ModifiedAttributesSequence
		{
			get
			{
                // On first read, the nested sequence is created as an empty SQ element inside e.
                // It is then fetched with GetSequenceElement and wrapped, so each level of nesting
                // reuses this class.
                if (!this.e.Exists(VrDictionary.Tags.ModifiedAttributesSequence))
                    this.e.Add(new Element(VrDictionary.Tags.ModifiedAttributesSequence, VR.SQ));
                return new OriginalAttributesSequenceIOD(this.e.GetSequenceElement(VrDictionary.Tags.ModifiedAttributesSequence));
			}
		}

	}
}
