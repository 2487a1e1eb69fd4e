namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents an IOD for the Visible Light Photographic Image Class
	/// </summary>
	public sealed class VisibleLightPhotographicImageIOD : ImageIOD
	{
		/// <summary>
		/// Creates a VisibleLightPhotographicImageIOD.
		/// </summary>
		public VisibleLightPhotographicImageIOD()
		{
		}

		/// <summary>
		/// Creates a VisibleLightPhotographicImageIOD from the given element list.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public VisibleLightPhotographicImageIOD(ElementList el) : base(el) { }

		/// <summary>
		/// The Cine Module IOD.
		/// </summary>
		public CineModuleIOD Cine
		{
			// A fresh wrapper is returned on every access; it holds no state of its own beyond the
			// shared element list.
			get { return new CineModuleIOD(this.elist); }
		}

		/// <summary>
		/// The Multi-Frame Module IOD.
		/// </summary>
		public MultiFrameModuleIOD Multiframe
		{
			// Shares the element list with the cine view, so frame attributes written through
			// either are seen by both.
			get { return new MultiFrameModuleIOD(this.elist); }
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
			// Returns a new view each call; comparing two results by reference will never find
			// them equal.
			get { return new VisibleLightImageModuleIOD(this.elist); }
		}
	}
}
