/*
 * Presents a color softcopy presentation state as a set of module views over one element list.
 * Each module property builds a new wrapper around elist on every call. The displayed area
 * selection, graphic annotation and graphic layer fields are reached as sequence wrappers instead.
 * Those three sequence getters add an empty SQ element when the tag is missing, so reading them
 * grows the list, while the module properties add nothing themselves.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class ColorSoftcopyPresentationStateIOD : IODLegacy
    {
        public ColorSoftcopyPresentationStateIOD() { }
        public ColorSoftcopyPresentationStateIOD(ElementList el) : base(el) { }

        /// <summary>
        /// A new PatientModuleIOD is created on each access, so keeping one instance avoids
        /// repeated allocation. The module accessors below work the same way.
        /// </summary>
        public PatientModuleIOD PatientModule { get { return new PatientModuleIOD(elist); } }

        public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule { get { return new ClinicalTrialSubjectModuleIOD(elist); } }

        public GeneralStudyModuleIOD GeneralStudyModule { get { return new GeneralStudyModuleIOD(elist); } }

        public PatientStudyModuleIOD PatientStudyModule { get { return new PatientStudyModuleIOD(elist); } }

        public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule { get { return new ClinicalTrialStudyModuleIOD(elist); } }

        public GeneralSeriesModuleIOD GeneralSeriesModule { get { return new GeneralSeriesModuleIOD(elist); } }

        public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule { get { return new ClinicalTrialSeriesModuleIOD(elist); } }

        public PresentationSeriesModuleIOD PresentationSeries { get { return new PresentationSeriesModuleIOD(elist); } }

        public GeneralEquipmentModuleIOD GeneralEquipmentModule { get { return new GeneralEquipmentModuleIOD(elist); } }

        public PresentationStateModuleIOD PresentationState { get { return new PresentationStateModuleIOD(elist); } }

        public DisplayShutterModuleIOD DisplayShutter { get { return new DisplayShutterModuleIOD(elist); } }

        public BitmapDisplayShutterModuleIOD BitmapDisplayShutter { get { return new BitmapDisplayShutterModuleIOD(elist); } }

        public OverlayPlaneModuleIOD OverlayPlane { get { return new OverlayPlaneModuleIOD(elist); } }

        /// <summary>
        /// The Exists check runs before Get so that Get finds the sequence element even on a new,
        /// empty list.
        /// </summary>
        public SequenceIOD<DisplayedareaModuleIOD> DisplayedAreaSelectionSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.DisplayedAreaSelectionSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.DisplayedAreaSelectionSequence, VR.SQ));

                return new SequenceIOD<DisplayedareaModuleIOD>(BaseElementList.Get(VrDictionary.Tags.DisplayedAreaSelectionSequence), 0);
            }
        }

        /// <summary>
        /// Graphic annotations use the same create-if-absent step. Reading this on a presentation
        /// state that has no annotations leaves an empty annotation sequence behind.
        /// </summary>
        public SequenceIOD<GraphicAnnotationIOD> GraphicAnnotationSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.GraphicAnnotationSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.GraphicAnnotationSequence, VR.SQ));
                return new SequenceIOD<GraphicAnnotationIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicAnnotationSequence), 0);
            }
        }

        public SpatialTransformationModuleIOD SpatialTransformation { get { return new SpatialTransformationModuleIOD(elist); } }

        public SequenceIOD<GraphicLayerIOD> GraphicLayerSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.GraphicLayerSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.GraphicLayerSequence, VR.SQ));
                return new SequenceIOD<GraphicLayerIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicLayerSequence), 0);
            }
        }

        /// <summary>
        /// The ICC profile and SOP common modules are plain wrappers, like the patient and study
        /// modules above.
        /// </summary>
        public ICCProfileModuleIOD ICCProfile { get { return new ICCProfileModuleIOD(elist); } }

        public SOPCommonModuleIOD SOPCommonModule { get { return new SOPCommonModuleIOD(elist); } }
    }
}
