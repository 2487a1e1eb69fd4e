
/*
 * Wraps an element list with three read-only accessors for reference sequences about a patient:
 * studies, visits and patient aliases. Each getter first adds an empty SQ element under its tag
 * when the list lacks it, then returns a new ReferencedInstanceIOD built from the stored element,
 * so merely reading a property grows the list.
 */
namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PatientRelationshipModuleIOD : IODLegacy
	{
		public PatientRelationshipModuleIOD()
		{

		}

		public PatientRelationshipModuleIOD(ElementList elist)
			: base(elist)
		{

		}
		/// <summary>
		/// Exists is checked before Add, so reading this twice adds the element only once, though
		/// each read still returns a new wrapper.
		/// </summary>
		public ReferencedInstanceIOD ReferencedStudySequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ReferencedStudySequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ReferencedStudySequence, VR.SQ));

				}
				return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedStudySequence));
			}
		}
		public ReferencedInstanceIOD ReferencedVisitSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ReferencedVisitSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ReferencedVisitSequence, VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedVisitSequence));
			}
		}

		public ReferencedInstanceIOD ReferencedPatientAliasSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ReferencedPatientAliasSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ReferencedPatientAliasSequence, VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedPatientAliasSequence));
			}
		}

	}
}
