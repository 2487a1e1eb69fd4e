/*
 * Gives typed access to a film session's referenced film box sequence and its proposed study
 * sequence, both read from the wrapped element list.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// Summary description for BasicFilmSessionRelationshipModule.
	/// </summary>
	public sealed class BasicFilmSessionRelationshipModule : IODLegacy {
		public BasicFilmSessionRelationshipModule(Meltavex.Common.DicomData.ElementList el) : base(el) {}

		public ReferencedInstanceIOD ReferencedFilmBoxSequence {
			get {
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedFilmBoxSequence);
			}
		}

		public ProposedStudySequenceIOD ProposedStudySequence {
			get {
				// When the tag is absent an empty SQ element is added first, so merely reading
				// this property changes the list.
				if (!elist.Exists(VrDictionary.Tags.ProposedStudySequenceRetired)) {
					elist.Add(new Element(VrDictionary.Tags.ProposedStudySequenceRetired, VR.SQ));
				}
				return (new ProposedStudySequenceIOD(elist.Get(VrDictionary.Tags.ProposedStudySequenceRetired)));
			}
		}
	}
}
