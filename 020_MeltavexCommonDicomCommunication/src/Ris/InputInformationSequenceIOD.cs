using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Ris {

	/// <summary>
	/// Sequence Information Object Definition from Input_Information_Sequence (4210721).
	/// </summary>
	public sealed class InputInformationSequenceIOD : SQIOD {

		/// <summary>
		/// Creates a new SQ IOD.
		/// </summary>
		public InputInformationSequenceIOD() : base(VrDictionary.Tags.InputInformationSequence) {
		}

		// ------------------------------------------------------------------------

		/// <summary>
		/// Creates a SQ IOD from an existing Dicom Element.
		/// </summary>
		/// <param name="e">Data for the SQ.</param>
		/// <exception cref="ApplicationException">If the element is null, or of the wrong tag type.</exception>
		public InputInformationSequenceIOD(Element e) : base(e) {

			// The base constructor has already been given e before this null check runs, so the
			// check fires only if the base accepts null.
			if(e == null) {
				throw new ArgumentNullException("e");
			}
			// Only elements carrying the InputInformationSequence tag are accepted; any other tag
			// throws, even if its contents fit.
			if(e.Tag != VrDictionary.Tags.InputInformationSequence) {
				throw new ApplicationException("Invalid Element for Input_Information_Sequence");
			}
		}

		// ------------------------------------------------------------------

		public Uid StudyInstanceUID {
			set {
				if(value == null)
					throw new ArgumentNullException("value");

				// The study UID is written into this sequence item, not into the enclosing data
				// set.
				SetString(VrDictionary.Tags.StudyInstanceUid, VR.UI, ( value ).ToString());
			}
			get {
				return new Uid(GetString(VrDictionary.Tags.StudyInstanceUid));
			}
		}


		// ------------------------------------------------------------------
		public ReferencedSeriesSequenceIOD ReferencedSeriesSequence {
			get {
				// The referenced series sequence is created empty when missing, so reading the
				// property changes the item.
				if(!e.Exists(VrDictionary.Tags.ReferencedSeriesSequence)) {
					e.Add(new Element(VrDictionary.Tags.ReferencedSeriesSequence, VR.SQ));
				}
				return new ReferencedSeriesSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedSeriesSequence));
			}
		}

	}
}
