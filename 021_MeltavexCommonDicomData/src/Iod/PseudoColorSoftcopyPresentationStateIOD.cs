/*
 * Presents a pseudo-color softcopy presentation state as a set of module views over one shared
 * element list. Each module property constructs a new module object around elist on every read.
 * All modules therefore read and write the same elements, and only that list carries state between
 * views. The displayed area, graphic annotation and graphic layer sequences are added as SQ
 * elements when first read and are wrapped anew on each access.
 */
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PseudoColorSoftcopyPresentationStateIOD : IODLegacy
	{
		public PseudoColorSoftcopyPresentationStateIOD()
			: base()
		{

		}

		public PseudoColorSoftcopyPresentationStateIOD(ElementList el)
			: base(el)
		{

		}

		/// <summary>
		/// Nothing is cached: two reads return distinct objects that share elist, so a change made
		/// through either one shows in both.
		/// </summary>
		public PatientModuleIOD PatientModule
		{
			get
			{
				return new PatientModuleIOD(elist);
			}
		}

		public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule
		{
			get
			{
				return new ClinicalTrialSubjectModuleIOD(elist);
			}
		}

		public GeneralStudyModuleIOD GeneralStudyModule
		{
			get
			{
				return new GeneralStudyModuleIOD(elist);
			}
		}

		public PatientStudyModuleIOD PatientStudyModule
		{
			get
			{
				return new PatientStudyModuleIOD(elist);
			}
		}

		public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule
		{
			get
			{
				return new ClinicalTrialStudyModuleIOD(elist);
			}
		}

		public GeneralSeriesModuleIOD GeneralSeriesModule
		{
			get
			{
				return new GeneralSeriesModuleIOD(elist);
			}
		}

		public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule
		{
			get
			{
				return new ClinicalTrialSeriesModuleIOD(elist);
			}
		}

		public PresentationSeriesModuleIOD PresentationSeries
		{
			get
			{
				return new PresentationSeriesModuleIOD(elist);
			}
		}

		public GeneralEquipmentModuleIOD GeneralEquipmentModule
		{
			get
			{
				return new GeneralEquipmentModuleIOD(elist);
			}
		}

		public PresentationStateModuleIOD PresentationState
		{
			get
			{
				return new PresentationStateModuleIOD(elist);
			}
		}

		public MaskModuleIOD Mask
		{
			get
			{
				return new MaskModuleIOD(elist);
			}
		}

		public DisplayShutterModuleIOD DisplayShutter
		{
			get
			{
				return new DisplayShutterModuleIOD(elist);
			}
		}

		public BitmapDisplayShutterModuleIOD BitmapDisplayShutter
		{
			get
			{
				return new BitmapDisplayShutterModuleIOD(elist);
			}
		}

		public OverlayPlaneModuleIOD OverlayPlane
		{
			get
			{
				return new OverlayPlaneModuleIOD(elist);
			}
		}

		public SequenceIOD<DisplayedareaModuleIOD> DisplayedAreaSelectionSequence
		{
			get
			{
				// Reading this property adds the SQ element when it is missing, so just inspecting
				// the sequence grows the element list.
				if (!Exists(VrDictionary.Tags.DisplayedAreaSelectionSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.DisplayedAreaSelectionSequence, VR.SQ));
				}

				return new SequenceIOD<DisplayedareaModuleIOD>(BaseElementList.Get(VrDictionary.Tags.DisplayedAreaSelectionSequence), 0u);
			}
		}

		public SequenceIOD<GraphicAnnotationIOD> GraphicAnnotationSequence
		{
			get
			{
				// This uses the same add-then-wrap order as the displayed area sequence; because
				// of the Exists check, a second read adds nothing.
				if (!Exists(VrDictionary.Tags.GraphicAnnotationSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicAnnotationSequence, VR.SQ));
				}

				return new SequenceIOD<GraphicAnnotationIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicAnnotationSequence), 0u);
			}
		}

		public SpatialTransformationModuleIOD SpatialTransformation
		{
			get
			{
				return new SpatialTransformationModuleIOD(elist);
			}
		}

		public SequenceIOD<GraphicLayerIOD> GraphicLayerSequence
		{

			get
			{
				// Reading creates the SQ element if it is absent, as the other two sequence
				// getters do.
				if (!Exists(VrDictionary.Tags.GraphicLayerSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.GraphicLayerSequence, VR.SQ));
				}

				return new SequenceIOD<GraphicLayerIOD>(BaseElementList.Get(VrDictionary.Tags.GraphicLayerSequence), 0u);
			}
		}

		public ModalityLUTModuleIOD ModalityLUT
		{
			get
			{
				return new ModalityLUTModuleIOD(elist);
			}
		}

		public SoftcopyPresentationLUTModuleIOD SoftcopyPresentationLUT
		{
			get
			{
				return new SoftcopyPresentationLUTModuleIOD(elist);
			}
		}

		public PaletteColorLookupTableModuleIOD PaletteColorLUT
		{
			get
			{
				return new PaletteColorLookupTableModuleIOD(elist);
			}
		}

		public ICCProfileModuleIOD ICCProfile
		{
			get
			{
				return new ICCProfileModuleIOD(elist);
			}
		}

		/// <summary>
		/// Like the other module views, this one is built over elist on each access.
		/// </summary>
		public SOPCommonModuleIOD SOPCommonModule
		{
			get
			{
				return new SOPCommonModuleIOD(elist);
			}
		}
	}
}
