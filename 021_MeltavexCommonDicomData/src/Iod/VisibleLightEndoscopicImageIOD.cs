using Meltavex.Common.DicomData;
namespace Meltavex.Common.DicomData.Iod
{
	//  A44-3
	public sealed class VisibleLightEndoscopicImageIOD : ImageIOD {
		/// <summary>Creates a new VisibleLightEndoscopicImageIOD object</summary>
		public VisibleLightEndoscopicImageIOD() : base() {
			// A new endoscopic IOD starts with Modality ES in the General Series module; one built
			// on an existing list keeps its own value.
			this.GeneralSeriesModule.Modality = "ES";
		}
		/// <summary>Creates a new VisibleLightEndoscopicImageIOD object with the given element list.
		///          Note that the list is NOT copied</summary>
		/// <paramref name="el">ElementList for the IOD, NOT copied</paramref>
		public VisibleLightEndoscopicImageIOD( ElementList el) : base(el) {}

#region IOD Modules
		/// <summary> Gets the IOD's AcquisitionContextModuleIOD module</summary>
		public AcquisitionContextModuleIOD AcquisitionContext{ get{ return new AcquisitionContextModuleIOD( this.elist ); } }
		/// <summary> Gets the IOD's VisibleLightImageModuleIOD module</summary>
		public VisibleLightImageModuleIOD VLImage{ get{ return new VisibleLightImageModuleIOD( this.elist ); } }
		/// <summary> Gets the IOD's OverlayPlaneModuleIOD module</summary>
		public OverlayPlaneModuleIOD OverlayPlaneModule{ get{ return new OverlayPlaneModuleIOD( this.elist); } }
#endregion
	}
}
