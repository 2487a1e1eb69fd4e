using Meltavex.Common.DicomData;	
namespace Meltavex.Common.DicomData.Iod
{
	//  A44-2
	public sealed class VideoEndoscopicImageIOD : ImageIOD {
		/// <summary>Creates a new VideoEndoscopicImageIOD object</summary>
		public VideoEndoscopicImageIOD() : base() {}
		/// <summary>Creates a new VideoEndoscopicImageIOD object with the given element list.
		///          Note that the list is NOT copied</summary>
		/// <paramref name="el">ElementList for the IOD, NOT copied</paramref>
		public VideoEndoscopicImageIOD( ElementList el) : base(el) {}

#region IOD Modules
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
