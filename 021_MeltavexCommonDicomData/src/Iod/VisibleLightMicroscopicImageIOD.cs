namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents an IOD for the Visible Light Microscopic Image Class
	/// </summary>
	public sealed class VisibleLightMicroscopicImageIOD : ImageIOD
	{
		/// <summary>
		/// Creates a VisibleLightMicroscopicImageIOD.
		/// </summary>
		public VisibleLightMicroscopicImageIOD()
		{
		}

		/// <summary>
		/// Creates a VisibleLightMicroscopicImageIOD from the given element list.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public VisibleLightMicroscopicImageIOD(ElementList el) : base(el) { }

		/// <summary>
		/// The Specimen Identification Module IOD.
		/// </summary>
		public SpecimenIdentificationModule SpecimenIdentification
		{
			// Each access builds a new module view over the same element list, so changes made
			// through it land in this image's data set.
			get { return new SpecimenIdentificationModule(this.elist); }
		}

		/// <summary>
		/// The Acquisition Context Module IOD.
		/// </summary>
		public AcquisitionContextModuleIOD AcquisitionContext
		{
			// The acquisition context view shares this image's element list; holding the returned
			// object is not needed to keep edits.
			get { return new AcquisitionContextModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Visible Light Image Module IOD.
		/// </summary>
		public VisibleLightImageModuleIOD VLImage
		{
			// The module views overlap on one element list, so an attribute set here is visible
			// through every other view of this image.
			get { return new VisibleLightImageModuleIOD(this.elist); }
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
