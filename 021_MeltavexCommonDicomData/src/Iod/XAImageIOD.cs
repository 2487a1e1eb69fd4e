namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents an IOD for the X-Ray Angiographic Image Class
	/// </summary>
	public sealed class XAImageIOD : ImageIOD
	{
		/// <summary>
		/// Creates the X-Ray Angiographic Image
		/// </summary>
		public XAImageIOD()
		{
		}

		/// <summary>
		/// Creates the X-Ray Angiographic Image with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public XAImageIOD(ElementList el) : base(el) { }

		/// <summary>
		/// Synchronization Module IOD.
		/// </summary>
		public SynchronizationModuleIOD SynchronizationModule
		{
			// Every module view below is built fresh on each access over the one element list of
			// this image.
			get { return new SynchronizationModuleIOD(this.elist); }
		}

		/// <summary>
		/// Contrast / Bolus Module IOD.
		/// </summary>
		public ContrastBolusModuleIOD ContrastBolusModule
		{
			get { return new ContrastBolusModuleIOD(this.elist); }
		}

		/// <summary>
		/// Cine Module IOD.
		/// </summary>
		public CineModuleIOD CineModule
		{
			get { return new CineModuleIOD(this.elist); }
		}

		/// <summary>
		/// Multi-Frame IOD.
		/// </summary>
		public MultiFrameModuleIOD MultiFrameModule
		{
			get { return new MultiFrameModuleIOD(this.elist); }
		}
		
		/// <summary>
		/// Frame Pointers Module IOD.
		/// </summary>
		public FramePointersModuleIOD FramePointersModule
		{
			get { return new FramePointersModuleIOD(this.elist); }
		}

		/// <summary>
		/// Mask Module IOD. 
		/// </summary>
		public MaskModuleIOD MaskModule
		{
			get { return new MaskModuleIOD(this.elist); }
		}

		/// <summary>
		/// Display Shutter Module IOD. 
		/// </summary>
		public DisplayShutterModuleIOD DisplayShutterModule
		{
			get { return new DisplayShutterModuleIOD(this.elist); }
		}

		/// <summary>
		/// Device Module IOD. 
		/// </summary>
		public DeviceModuleIOD DeviceModule
		{
			get { return new DeviceModuleIOD(this.elist); }
		}

		/// <summary>
		/// Intervention Module IOD. 
		/// </summary>
		public InterventionModuleIOD InterventionModule
		{
			get { return new InterventionModuleIOD(this.elist); }
		}

		/// <summary>
		/// X-Ray Image Module IOD. 
		/// </summary>
		public XRayImageModuleIOD XRayImageModule
		{
			get { return new XRayImageModuleIOD(this.elist); }
		}

		/// <summary>
		/// X-Ray Acquisition Module IOD. 
		/// </summary>
		public XRayAcquisitionModuleIOD XRayAcquisitionModule
		{
			get { return new XRayAcquisitionModuleIOD(this.elist); }
		}

		/// <summary>
		/// X-Ray Collimator Module IOD. 
		/// </summary>
		public XRayCollimatorModuleIOD XRayCollimatorModule
		{
			get { return new XRayCollimatorModuleIOD(this.elist); }
		}

		/// <summary>
		/// X-Ray Table Module IOD. 
		/// </summary>
		public XRayTableModuleIOD XRayTableModule
		{
			get { return new XRayTableModuleIOD(this.elist); }
		}

		/// <summary>
		/// X-Ray Positioner Module IOD. 
		/// </summary>
		public XAPositionerModuleIOD XAPositionerModule
		{
			// The positioner is the XA specific module, distinct from the generic X-ray modules
			// above.
			get { return new XAPositionerModuleIOD(this.elist); }
		}

		/// <summary>
		/// DX Detector Module IOD. 
		/// </summary>
		public DXDetectorModuleIOD DXDetectorModule
		{
			get { return new DXDetectorModuleIOD(this.elist); }
		}

		/// <summary>
		/// Overlay Plane Module IOD. 
		/// </summary>
		public OverlayPlaneModuleIOD OverlayPlaneModule
		{
			// The single-frame and multi-frame overlay views share the same element list, so
			// overlay attributes may be seen by both.
			get { return new OverlayPlaneModuleIOD(this.elist); }
		}

		/// <summary>
		/// Multi-Frame Overlay Module IOD. 
		/// </summary>
		public MultiFrameOverlayModuleIOD MultiFrameOverlayModule
		{
			get { return new MultiFrameOverlayModuleIOD(this.elist); }
		}

		/// <summary>
		/// Curve Module IOD. 
		/// </summary>
		public CurvemoduleIOD Curvemodule
		{
			get { return new CurvemoduleIOD(this.elist); }
		}

		/// <summary>
		/// Modality LUT Module IOD. 
		/// </summary>
		public ModalityLUTModuleIOD ModalityLUTModule
		{
			// The modality LUT view shares the list with the VOI LUT view below.
			get { return new ModalityLUTModuleIOD(this.elist); }
		}

		/// <summary>
		/// VOI LUT Module IOD. 
		/// </summary>
		public VOILUTModuleIOD VOILUTModule
		{
			// Reading VOI LUT list properties through this view can add empty elements to the
			// image.
			get { return new VOILUTModuleIOD(this.elist); }
		}
	}
}
