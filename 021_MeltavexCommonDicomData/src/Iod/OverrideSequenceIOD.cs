/*
 * Presents one override sequence element as typed properties, storing each value under a fixed tag
 * and VR through the SQIOD get and set helpers. The parameterless constructor starts from the
 * override sequence tag, and the element constructor accepts only an element that carries that
 * tag. The two pointer getters and OperatorsName add an empty element of the needed VR when none
 * exists, so reading them can change the stored data.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for OverrideSequenceIOD.
	/// </summary>
	public sealed class OverrideSequenceIOD : SQIOD
	{
		public OverrideSequenceIOD() : base(VrDictionary.Tags.OverrideSequence)
		{
		}
		
		public OverrideSequenceIOD(Element e) : base(e)
		{
			if (e == null) throw new ArgumentNullException("e");
			// Any other tag is refused with an ApplicationException, so this wrapper never exposes
			// the fields of an unrelated element.
			if (e.Tag != VrDictionary.Tags.OverrideSequence)
				throw new ApplicationException("Invalid element for Override_Sequence");
		}

		#region Properties

		public VrDictionary.Tags OverrideParameterPointer
		{
			get
			{
				// The empty AT element is added first so that the read that follows has an element
				// under this tag to work on.
				if (!e.Exists(VrDictionary.Tags.OverrideParameterPointer))
				{
					e.Add(new Element(VrDictionary.Tags.OverrideParameterPointer, VR.AT));
				}
				return GetAttributeTag(VrDictionary.Tags.OverrideParameterPointer);
			}
			set
			{
				SetAttributeTag(VrDictionary.Tags.OverrideParameterPointer, value);
			}
		}
		public VrDictionary.Tags ParameterSequencePointer
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ParameterSequencePointer))
				{
					e.Add(new Element(VrDictionary.Tags.ParameterSequencePointer, VR.AT));
				}
				return GetAttributeTag(VrDictionary.Tags.ParameterSequencePointer);
			}
			set
			{
				SetAttributeTag(VrDictionary.Tags.ParameterSequencePointer, value);
			}
		}
		public String ParameterItemIndex
		{
			get
			{
				return GetString(VrDictionary.Tags.ParameterItemIndex);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// The index is kept as an IS string, so callers pass the number in text form, for
				// example "2".
				SetString(VrDictionary.Tags.ParameterItemIndex, VR.IS, value);
			}
		}
		public PersonNameList OperatorsName
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.OperatorsName))
				{
					e.Add(new Element(VrDictionary.Tags.OperatorsName, VR.PN));
				}
				return new PersonNameList(e.GetSequenceElement(VrDictionary.Tags.OperatorsName));
			}
		}
		public String OverrideReason
		{
			get
			{
				return GetString(VrDictionary.Tags.OverrideReason);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.OverrideReason, VR.ST, value);
			}
		}
		
		#endregion
	}
}
