using Meltavex.Common.DicomData;		
namespace Meltavex.Common.DicomData.Iod
{
	//  A51-1
	public sealed class VideoMicroscopicImageIOD : ImageIOD {
		/// <summary>Creates a new VideoMicroscopicImageIOD object</summary>
		public VideoMicroscopicImageIOD() : base() {}
		/// <summary>Creates a new VideoMicroscopicImageIOD object with the given element list.
		///          Note that the list is NOT copied</summary>
		/// <paramref name="el">ElementList for the IOD, NOT copied</paramref>
		public VideoMicroscopicImageIOD( ElementList el) : base(el) {}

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
