/*
 * Presents one image dataset's element list as a set of module views, one per property. The class
 * adds no fields. Every getter passes the same inherited elist to a newly built module object each
 * time it is read. Nothing is cached, so two reads of one property return two distinct objects
 * over that one list.
 */
namespace Meltavex.Common.DicomData.Iod
{
	public sealed class IOImageIOD : ImageIOD
	{
		public IOImageIOD()
		{
		}

		/// <summary>
		/// Hands the given list to the base constructor unchanged. This class never assigns elist
		/// itself, so every module view below works on whatever list the base keeps.
		/// </summary>
		public IOImageIOD(ElementList el) : base(el)
		{
		}

		/// <summary>
		/// Each read allocates a new wrapper. When reading or setting several values of one module,
		/// keep a local reference instead of calling the getter repeatedly.
		/// </summary>
		public SpecimenIdentificationModule SpecimenIdentification { get { return new SpecimenIdentificationModule(elist); } }

		public DXSeriesModuleIOD DXSeriesModule { get { return new DXSeriesModuleIOD(elist); } }
		
		public IntraOralSeriesModuleIOD IntraOralSeriesModule { get { return new IntraOralSeriesModuleIOD(elist); } }

		public FrameOfReferenceModuleIOD FrameOfReferenceModule { get { return new FrameOfReferenceModuleIOD(elist); } }

		public ContrastBolusModuleIOD ContrastBolusModule { get { return new ContrastBolusModuleIOD(elist); } }

		public DisplayShutterModuleIOD DisplayShutterModule { get { return new DisplayShutterModuleIOD(elist); } }

		public DeviceModuleIOD DeviceModule { get { return new DeviceModuleIOD(elist); } }

		public InterventionModuleIOD InterventionModule { get { return new InterventionModuleIOD(elist); } }

		public XRayCollimatorModuleIOD XRayCollimatorModule { get { return new XRayCollimatorModuleIOD(elist); } }

		public XRayTomographyAcquisitionModuleIOD XRayTomographyAcquisitionModule { get { return new XRayTomographyAcquisitionModuleIOD(elist); } }

		public XRayAcquisitionDoseModuleIOD XRayAcquisitionDoseModule { get { return new XRayAcquisitionDoseModuleIOD(elist); } }

		public XRayGenerationModuleIOD XRayGenerationModule { get { return new XRayGenerationModuleIOD(elist); } }

		public XRayFiltrationModuleIOD XRayFiltrationModule { get { return new XRayFiltrationModuleIOD(elist); } }

		public XRayGridModuleIOD XRayGridModule { get { return new XRayGridModuleIOD(elist); } }

		public DXAnatomyImagedModuleIOD DXAnatomyImagedModule { get { return new DXAnatomyImagedModuleIOD(elist); } }

		public DXImageModuleIOD DXImageModule { get { return new DXImageModuleIOD(elist); } }

		public DXDetectorModuleIOD DXDetectorModule { get { return new DXDetectorModuleIOD(elist); } }

		public DXPositioningModuleIOD DXPositioningModule { get { return new DXPositioningModuleIOD(elist); } }

		public IntraOralImageModuleIOD IntraOralImageModule { get { return new IntraOralImageModuleIOD(elist); } }

		public OverlayPlaneModuleIOD OverlayPlaneModule { get { return new OverlayPlaneModuleIOD(elist); } }

		public CurvemoduleIOD Curvemodule { get { return new CurvemoduleIOD(elist); } }

		public VOILUTModuleIOD VOILUTModule { get { return new VOILUTModuleIOD(elist); } }

		public ImageHistogramModuleIOD ImageHistogramModule { get { return new ImageHistogramModuleIOD(elist); } }

		/// <summary>
		/// Like the other properties, this one builds its view afresh from the shared elist on
		/// every read.
		/// </summary>
		public AcquisitionContextModuleIOD AcquisitionContextModule { get { return new AcquisitionContextModuleIOD(elist); } }

	}

}
