using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// This class represents the Basic Color Image Box IOD.
	/// </summary>
	/// <remarks>See: http://dicom.nema.org/medical/Dicom/current/output/chtml/part04/sect_H.5.html
	/// Page List 2000.</remarks>
	public sealed class ColorImageBoxIOD : IODLegacy {

		/// <summary>
		/// <p>Gets or sets <see cref="ImagePosition"/> Number indicating where in print order the image occurs.</p>
		/// <p><b>Expected Type:</b> 3</p>
		/// </summary>
		public int ImagePosition {
			get {
				return GetUShort(VrDictionary.Tags.ImagePosition);
			}
			set {
				SetUShort(VrDictionary.Tags.ImagePosition, value);
			}
		} // ImagePosition

		/// <summary>
		/// Gets the <see cref="ColorImageSequenceIOD"/> Sequence of items containing information about images to be printed
		/// within a film box.</summary>
		/// <remarks><p><b>Expected Type of Sequence:</b> 1</p></remarks>
		public ColorImageSequenceIOD BasicColorImageSequence {
			get {
				// Reading this property inserts an empty SQ element when none exists, so a bare
				// read changes the dataset.
				if (!elist.Exists(VrDictionary.Tags.BasicColorImageSequence)) {
					elist.Add(new Element(VrDictionary.Tags.BasicColorImageSequence, VR.SQ));
				}
				return (new ColorImageSequenceIOD(elist.Get(VrDictionary.Tags.BasicColorImageSequence)));
			}
		}

		/// <summary>
		/// Constructor for Basic Color Image Box IOD.
		/// </summary>
		public ColorImageBoxIOD() : base() {}

		/// <summary>
		/// Constructor for Basic Color Image Box IOD.
		/// </summary>
		public ColorImageBoxIOD(ElementList el) : base(el) {}
	}
}
