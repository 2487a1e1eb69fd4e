/*
 * Wraps an Output Information Sequence item in a typed class. It reads and writes the item's Study
 * Instance UID and gives access to the Referenced Series Sequence nested inside it.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Ris
{
	public sealed class OutputInformationSequenceIOD : SQIOD
	{
		public OutputInformationSequenceIOD()
			: base(VrDictionary.Tags.OutputInformationSequence)
		{
		}

		public OutputInformationSequenceIOD(Element e)
			: base(e)
		{
			if (e == null) throw new ArgumentNullException("e");
			if (e.Tag != VrDictionary.Tags.OutputInformationSequence) throw new ApplicationException("Invalid Element for output_Information_Sequence");
		}

		public Uid StudyInstanceUID
		{
			get { return new Uid(GetString(VrDictionary.Tags.StudyInstanceUid)); }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.StudyInstanceUid, VR.UI, value.ToString());
			}
		}

		public ReferencedSeriesSequenceIOD ReferencedSeriesSequence
		{
			get
			{
				// Reading this property adds an empty sequence element if none exists, so even a
				// plain read changes the underlying data.
				if (!e.Exists(VrDictionary.Tags.ReferencedSeriesSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedSeriesSequence, VR.SQ));
				}
				return new ReferencedSeriesSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedSeriesSequence));
			}
		}
	}
}
