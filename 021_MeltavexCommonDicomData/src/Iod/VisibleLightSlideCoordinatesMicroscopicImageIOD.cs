namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents an IOD for the VisibleLightSlideCoordinates Microscopic Image Class
	/// </summary>
	public sealed class VisibleLightSlideCoordinatesMicroscopicImageIOD : ImageIOD
	{
		/// <summary>
		/// Creates a VisibleLightSlideCoordinatesMicroscopicImageIOD.
		/// </summary>
		public VisibleLightSlideCoordinatesMicroscopicImageIOD()
		{
		}

		/// <summary>
		/// The Specimen Identification Module IOD.
		/// </summary>
		public SpecimenIdentificationModule SpecimenIdentification
		{
			// There is no constructor taking an element list here, so this view always wraps the
			// list the parameterless constructor set up.
			get { return new SpecimenIdentificationModule(this.elist); }
		}

		/// <summary>
		/// The Frame Of Reference Module IOD.
		/// </summary>
		public FrameOfReferenceModuleIOD FrameOfReference
		{
			// Every module view reads and writes the same element list, so attributes stay in one
			// data set.
			get { return new FrameOfReferenceModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Acquisition Context Module IOD.
		/// </summary>
		public AcquisitionContextModuleIOD AcquisitionContext
		{
			get { return new AcquisitionContextModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Visible Light Image Module IOD.
		/// </summary>
		public VisibleLightImageModuleIOD VLImage
		{
			get { return new VisibleLightImageModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Slide Coordinates Module IOD.
		/// </summary>
		public SlideCoordinatesModuleIOD SlideCoordinates
		{
			// A new wrapper is built on each access over the shared element list.
			get { return new SlideCoordinatesModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Overlay Plane Module IOD.
		/// </summary>
		public OverlayPlaneModuleIOD OverlayPlaneModule
		{
			get { return new OverlayPlaneModuleIOD(this.elist); }
		}
	}
}
