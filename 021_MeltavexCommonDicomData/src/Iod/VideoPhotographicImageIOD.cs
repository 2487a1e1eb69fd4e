using Meltavex.Common.DicomData;		
namespace Meltavex.Common.DicomData.Iod
{
	//  A37-15
	public sealed class VideoPhotographicImageIOD : IODLegacy {
		/// <summary>Creates a new VideoPhotographicImageIOD object</summary>
		public VideoPhotographicImageIOD() : base() {
			// A new, empty IOD gets Modality XC by default; an IOD built on an existing element
			// list keeps whatever Modality that list has.
			SetString(VrDictionary.Tags.Modality, VR.CS, "XC");
		}
		/// <summary>Creates a new VideoPhotographicImageIOD object with the given element list.
		///          Note that the list is NOT copied</summary>
		/// <paramref name="el">ElementList for the IOD, NOT copied</paramref>
		public VideoPhotographicImageIOD( ElementList el) : base(el) {}

#region IOD Modules
		/// <summary> Gets the IOD's SpecimenIdentificationModule module</summary>
		public SpecimenIdentificationModule SpecimenIdentification{ get{ return new SpecimenIdentificationModule( this.elist); } }
		/// <summary> Gets the IOD's CineModuleIOD module</summary>
		public CineModuleIOD Cine{ get{ return new CineModuleIOD( this.elist); } }
		/// <summary> Gets the IOD's MultiFrameModuleIOD module</summary>
		public MultiFrameModuleIOD Multiframe{ get{ return new MultiFrameModuleIOD( this.elist); } }
		/// <summary> Gets the IOD's AcquisitionContextModuleIOD module</summary>
		public AcquisitionContextModuleIOD AcquisitionContext{ get{ return new AcquisitionContextModuleIOD( this.elist); } }
		/// <summary> Gets the IOD's VisibleLightImageModuleIOD module</summary>
		public VisibleLightImageModuleIOD VLImage{ get{ return new VisibleLightImageModuleIOD( this.elist ); } }
#endregion
	}
}
