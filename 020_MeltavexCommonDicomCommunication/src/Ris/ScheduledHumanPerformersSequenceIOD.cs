/*
 * Wraps one Scheduled Human Performers Sequence item in a typed class. The performer's code
 * sequence, person name and organization are exposed as properties backed by the wrapped element
 * list.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Ris
{
	public sealed class ScheduledHumanPerformersSequenceIOD : SQIOD
	{
		public ScheduledHumanPerformersSequenceIOD()
			: base(VrDictionary.Tags.ScheduledHumanPerformersSequence)
		{
		}

		public ScheduledHumanPerformersSequenceIOD(Element e)
			: base(e)
		{
			if (e == null) throw new ArgumentNullException("e");
			if (e.Tag != VrDictionary.Tags.ScheduledHumanPerformersSequence) throw new ApplicationException("Invalid Element for Scheduled_Human_Performers_Sequence");
		}

		public CodeSequenceMacroIOD HumanPerformerCodeSequence
		{
			get
			{
				// The getter adds an empty Human Performer Code Sequence when none is present, so
				// reading it changes the data and later reads return that same stored sequence.
				if (!e.Exists(VrDictionary.Tags.HumanPerformerCodeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.HumanPerformerCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.HumanPerformerCodeSequence));
			}
		}

		public PersonName HumanPerformersName
		{
			get { return GetPersonName(VrDictionary.Tags.HumanPerformersName); }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// Only the FullName form of the person name is stored, as a PN value.
				SetString(VrDictionary.Tags.HumanPerformersName, VR.PN, value.FullName);
			}
		}

		public string HumanPerformersOrganization
		{
			get { return GetString(VrDictionary.Tags.HumanPerformersOrganization); }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.HumanPerformersOrganization, VR.LO, value);
			}
		}
	}
}
