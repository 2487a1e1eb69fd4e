using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// View over the Encrypted Attributes Sequence of an element list. Construction rejects any
	/// element not tagged EncryptedAttributesSequence.
	/// </summary>
	public sealed class EncryptedAttributesSequenceIOD : SQIOD
	{
		public EncryptedAttributesSequenceIOD(Element e) :
			base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			if (e.Tag != VrDictionary.Tags.EncryptedAttributesSequence)
			{
				throw new System.ApplicationException("Invalid Element for Encrypted_Attributes_Sequence");
			}
		}
	}
}
