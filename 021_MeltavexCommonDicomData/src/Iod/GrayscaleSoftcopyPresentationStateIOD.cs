/*
 * Composes the modules of a grayscale softcopy presentation state over one element list. Each
 * module property builds a new module view from the elist field on every access, and none is
 * cached. The sequence properties expose the displayed area, graphic annotation and graphic layer
 * sequences as typed SequenceIOD views. Reading a sequence property adds an empty SQ element when
 * its tag is absent.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class GrayscaleSoftcopyPresentationStateIOD : IODLegacy
	{
		public GrayscaleSoftcopyPresentationStateIOD() {}
		public GrayscaleSoftcopyPresentationStateIOD(ElementList el) : base (el) {}
		/// <summary>
		/// All the module views are constructed from the same elist field; they differ only in
		/// which tags their accessors touch.
		/// </summary>
		public PatientModuleIOD PatientModule {get {return new PatientModuleIOD(elist);}}
		public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule {get {return new ClinicalTrialSubjectModuleIOD(elist);}}
		public GeneralStudyModuleIOD GeneralStudyModule {get {return new GeneralStudyModuleIOD(elist);}}
		public PatientStudyModuleIOD PatientStudyModule {get {return new PatientStudyModuleIOD(elist);}}
		public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule {get {return new ClinicalTrialStudyModuleIOD(elist);}}
		public GeneralSeriesModuleIOD GeneralSeriesModule {get {return new GeneralSeriesModuleIOD(elist);}}
		public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule {get {return new ClinicalTrialSeriesModuleIOD(elist);}}
		public PresentationSeriesModuleIOD PresentationSeries {get {return new PresentationSeriesModuleIOD(elist);}}
		public GeneralEquipmentModuleIOD GeneralEquipmentModule {get {return new GeneralEquipmentModuleIOD(elist);}}
		public PresentationStateModuleIOD PresentationState {get {return new PresentationStateModuleIOD(elist);}}
		public MaskModuleIOD Mask {get {return new MaskModuleIOD(elist);}}
		public DisplayShutterModuleIOD DisplayShutter {get {return new DisplayShutterModuleIOD(elist);}}
		public BitmapDisplayShutterModuleIOD BitmapDisplayShutter {get {return new BitmapDisplayShutterModuleIOD(elist);}}
		public OverlayPlaneModuleIOD OverlayPlane {get {return new OverlayPlaneModuleIOD(elist);}}
		public SequenceIOD<DisplayedareaModuleIOD> DisplayedAreaSelectionSequence
		{
			get 
			{ 
				// Uses the base Exists, then adds an empty SQ element to BaseElementList so that
				// the Get below finds it. The items are typed as DisplayedareaModuleIOD.
				if (!this.Exists(VrDictionary.Tags.DisplayedAreaSelectionSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.DisplayedAreaSelectionSequence,VR.SQ));
				return new SequenceIOD<DisplayedareaModuleIOD>(BaseElementList.Get(VrDictionary.Tags.DisplayedAreaSelectionSequence),0); 
			}
		}
		public SequenceIOD<GraphicAnnotationIOD> GraphicAnnotationSequence
		{
			get 
			{ 
				if (!this.Exists(VrDictionary.Tags.GraphicAnnotationSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicAnnotationSequence,VR.SQ));
				return new SequenceIOD<GraphicAnnotationIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicAnnotationSequence),0); 
			}
		}
		public SpatialTransformationModuleIOD SpatialTransformation {get {return new SpatialTransformationModuleIOD(elist);}}
		public SequenceIOD<GraphicLayerIOD> GraphicLayerSequence
		{
			get 
			{ 
				// Each item of this sequence is viewed as a GraphicLayerIOD, which exposes the
				// layer ID, order and display values.
				if (!this.Exists(VrDictionary.Tags.GraphicLayerSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicLayerSequence,VR.SQ));
				return new SequenceIOD<GraphicLayerIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicLayerSequence),0); 
			}
		}
		public ModalityLUTModuleIOD ModalityLUT {get {return new ModalityLUTModuleIOD(elist);}}
		public SoftcopyPresentationLUTModuleIOD SoftcopyPresentationLUT {get {return new SoftcopyPresentationLUTModuleIOD(elist);}}
		/// <summary>
		/// The SOP common module view is built from elist like the other modules.
		/// </summary>
		public SOPCommonModuleIOD SOPCommonModule { get { return new SOPCommonModuleIOD(elist); } }
	}
}
