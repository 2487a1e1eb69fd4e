/*
 * Exposes the attributes identifying a person inside a sequence element: identification codes,
 * address, telephone numbers, institution name and institution codes. String setters reject null
 * and write with a VR; the code-sequence and telephone getters add an empty element under a
 * missing tag and wrap it, so reading them changes the data.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PersonIdentificationMacroIOD : SQIOD
	{
		/// <summary>
		/// Only null is rejected; unlike the other sequence wrappers here, no tag is checked, and
		/// there is no parameterless constructor.
		/// </summary>
		public PersonIdentificationMacroIOD(Element e)
			: base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

		}

		public CodeSequenceMacroIOD PersonIdentificationCodeSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.PersonIdentificationCodeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.PersonIdentificationCodeSequence, VR.SQ));

				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.PersonIdentificationCodeSequence));
			}

		}

		public string PersonsAddress
		{
			get
			{
				return GetString(VrDictionary.Tags.PersonsAddress);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PersonsAddress, VR.ST, value);
			}
		}


		/// <summary>
		/// Added with VR LO and wrapped as a StringList, so several numbers can be held.
		/// </summary>
		public StringList PersonsTelephoneNumbers
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.PersonsTelephoneNumbers))
				{
					e.Add(new Element(VrDictionary.Tags.PersonsTelephoneNumbers, VR.LO));

				}
				return new StringList(e.GetSequenceElement(VrDictionary.Tags.PersonsTelephoneNumbers));
			}
		}

		public string InstitutionName
		{
			get
			{
				return GetString(VrDictionary.Tags.InstitutionName);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.InstitutionName, VR.LO, value);
			}
		}

		public CodeSequenceMacroIOD InstitutionCodeSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.InstitutionCodeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.InstitutionCodeSequence, VR.SQ));

				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.InstitutionCodeSequence));
			}
		}
	}
}
