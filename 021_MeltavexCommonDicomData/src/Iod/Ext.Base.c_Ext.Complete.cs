/*
 * Wraps a DICOM element list in typed views. The two image classes expose their modules as
 * properties, and each property builds a new module object over the same elist, so reading or
 * writing through any module changes that one shared list. Module classes map each property to a
 * tag and convert values through the base class's Get and Set helpers, passing a value
 * representation for strings. Getters of list and sequence properties add an empty element when
 * their tag is missing before wrapping it, so even a read can grow the list. String setters reject
 * null, and the Has properties test for a tag without adding anything.
 */
using System;
namespace Meltavex.Common.DicomData.Iod
{
		/// <summary>
		/// Mammography image view with no fields of its own: every module property hands the list
		/// held in elist to a new wrapper on each access, so two reads of one property give two
		/// objects over the same list.
		/// </summary>
		public sealed class MGImageIOD : ImageIOD
		{
			public MGImageIOD() : base()
			{
			}
	
			/// <summary>
			/// Wraps an existing element list, for example one already filled from a data set, so
			/// every module below reads the elements it already holds.
			/// </summary>
			public MGImageIOD(ElementList el) : base(el) 
			{
			}
			
			/// <summary>
			/// Unlike the other properties here, this one builds a type without the IOD suffix, but
			/// it is passed the same elist in the same way.
			/// </summary>
			public SpecimenIdentificationModule SpecimenIdentification
			{
  			get
				{
    				return new SpecimenIdentificationModule(elist);		
  			}
			}
			/// <summary>
			/// The DX series and mammography series modules are both built over the same elist, so
			/// any tag the two map is a single element seen from both views, and a write through
			/// one shows up in the other.
			/// </summary>
			public DXSeriesModuleIOD DXSeriesModule
			{
  			get
				{
    				return new DXSeriesModuleIOD(elist);		
  			}
			}
			public MammographySeriesModuleIOD MammographySeriesModule
			{
  			get
				{
    				return new MammographySeriesModuleIOD(elist);		
  			}
			}
			public FrameOfReferenceModuleIOD FrameOfReferenceModule
			{
  			get
				{
    				return new FrameOfReferenceModuleIOD(elist);		
  			}
			}
			public ContrastBolusModuleIOD ContrastBolusModule
			{
  			get
				{
    				return new ContrastBolusModuleIOD(elist);		
  			}
			}
			public DisplayShutterModuleIOD DisplayShutterModule
			{
  			get
				{
    				return new DisplayShutterModuleIOD(elist);		
  			}
			}
			public DeviceModuleIOD DeviceModule
			{
  			get
				{
    				return new DeviceModuleIOD(elist);		
  			}
			}
			public InterventionModuleIOD InterventionModule
			{
  			get
				{
    				return new InterventionModuleIOD(elist);		
  			}
			}
			public XRayCollimatorModuleIOD XRayCollimatorModule
			{
  			get
				{
    				return new XRayCollimatorModuleIOD(elist);		
  			}
			}
			public XRayTomographyAcquisitionModuleIOD XRayTomographyAcquisitionModule
			{
  			get
				{
    				return new XRayTomographyAcquisitionModuleIOD(elist);		
  			}
			}
			public XRayAcquisitionDoseModuleIOD XRayAcquisitionDoseModule
			{
  			get
				{
    				return new XRayAcquisitionDoseModuleIOD(elist);		
  			}
			}
			public XRayGenerationModuleIOD XRayGenerationModule
			{
  			get
				{
    				return new XRayGenerationModuleIOD(elist);		
  			}
			}
			/// <summary>
			/// The filtration, grid and collimator views follow the same pattern: a new wrapper per
			/// access, with no state kept on this object between calls.
			/// </summary>
			public XRayFiltrationModuleIOD XRayFiltrationModule
			{
  			get
				{
    				return new XRayFiltrationModuleIOD(elist);		
  			}
			}
			public XRayGridModuleIOD XRayGridModule
			{
  			get
				{
    				return new XRayGridModuleIOD(elist);		
  			}
			}
			public DXAnatomyImagedModuleIOD DXAnatomyImagedModule
			{
  			get
				{
    				return new DXAnatomyImagedModuleIOD(elist);		
  			}
			}
			public DXImageModuleIOD DXImageModule
			{
  			get
				{
    				return new DXImageModuleIOD(elist);		
  			}
			}
			public DXDetectorModuleIOD DXDetectorModule
			{
  			get
				{
    				return new DXDetectorModuleIOD(elist);		
  			}
			}
			public DXPositioningModuleIOD DXPositioningModule
			{
  			get
				{
    				return new DXPositioningModuleIOD(elist);		
  			}
			}
			public MammographyImageModuleIOD MammographyImageModule
			{
  			get
				{
    				return new MammographyImageModuleIOD(elist);		
  			}
			}
			public OverlayPlaneModuleIOD OverlayPlaneModule
			{
  			get
				{
    				return new OverlayPlaneModuleIOD(elist);		
  			}
			}
			/// <summary>
			/// Curvemodule keeps its lower-case spelling in both the type and the property name;
			/// renaming it means changing every caller.
			/// </summary>
			public CurvemoduleIOD Curvemodule
			{
  			get
				{
    				return new CurvemoduleIOD(elist);		
  			}
			}
			public VOILUTModuleIOD VOILUTModule
			{
  			get
				{
    				return new VOILUTModuleIOD(elist);		
  			}
			}
			public ImageHistogramModuleIOD ImageHistogramModule
			{
  			get
				{
    				return new ImageHistogramModuleIOD(elist);		
  			}
			}
			/// <summary>
			/// Last module view of the mammography image; like the rest, it does no work until a
			/// member of the returned module is used.
			/// </summary>
			public AcquisitionContextModuleIOD AcquisitionContextModule
			{
  			get
				{
    				return new AcquisitionContextModuleIOD(elist);		
  			}
			}
		}
}
namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Modality LUT module over an element list: each Has property reports whether a tag is
	/// present, while the value properties convert or create the element.
	/// </summary>
	public sealed class ModalityLUTModuleIOD : IODLegacy 
	{
  	public ModalityLUTModuleIOD()
		{
  	}
  	public ModalityLUTModuleIOD(ElementList el) : base(el) 
		{
  	}
  	public bool HasModalityLUTSequence
		{
    		get 
    		{
        		// Reads BaseElementList while the value getters use elist, so a presence test here
        		// never adds the sequence element.
        		return BaseElementList.Exists(VrDictionary.Tags.ModalityLutSequence);
    		}
 		}
  	/// <summary>
  	/// Delegates to the base helper GetReferencedInstanceIOD with the ModalityLutSequence tag,
  	/// rather than the create-if-missing pattern used by the getters further down.
  	/// </summary>
  	public ReferencedInstanceIOD ModalityLUTSequence
		{
    		get
      	{
        		return GetReferencedInstanceIOD(VrDictionary.Tags.ModalityLutSequence);
      	}
  	}
  	/// <summary>
  	/// Test this before reading LUTDescriptor when the list must stay unchanged, because that
  	/// getter adds the tag on a miss.
  	/// </summary>
  	public bool HasLUTDescrptor
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.LutDescriptor);
    		}
 		}
  	/// <summary>
  	/// On a missing tag this adds an empty SS element and then wraps it, so the IntegerList always
  	/// has an element behind it, and a later HasLUTDescrptor returns true even if no values were
  	/// ever added.
  	/// </summary>
  	public IntegerList LUTDescriptor
		{
    	get
      {
        if (!elist.Exists(VrDictionary.Tags.LutDescriptor))
        {
        	elist.Add(new Element(VrDictionary.Tags.LutDescriptor, VR.SS));
        }
        return new IntegerList(elist.Get(VrDictionary.Tags.LutDescriptor));
      }
  	}
    	public bool HasLUTExplanation
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.LutExplanation);
    		}
 		}
  	public string LUTExplanation
		{
    	get
      {
      	return GetString(VrDictionary.Tags.LutExplanation);
      }
    	set
      {
        // Null is rejected before SetString, which stores the text with the LO representation; the
        // getter just returns whatever GetString yields for the tag.
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.LutExplanation, VR.LO, value);
      }
  	}
    	public bool HasModalityLUTType
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.ModalityLutType);
    		}
 		}
  	public string ModalityLUTType
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ModalityLutType);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ModalityLutType, VR.LO, value);
      }
  	}
    	public bool HasLUTData
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.LutData);
    		}
 		}
  	/// <summary>
  	/// Read through GetUShort and widened to int; the setter passes the value through SetUShort
  	/// after a cast to short.
  	/// </summary>
  	public int LUTData
		{
    	get
      {
      	return GetUShort(VrDictionary.Tags.LutData);
      }
      
    	set
      {
        SetUShort(VrDictionary.Tags.LutData, (short)value);
      }
  	}
    	public bool HasRescaleIntercept
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.RescaleIntercept);
    		}
 		}
  	/// <summary>
  	/// The intercept and slope are held as decimal, so values such as 0.5 or -1024 keep their exact
  	/// decimal digits when they go to and from the element.
  	/// </summary>
  	public decimal RescaleIntercept
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.RescaleIntercept);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.RescaleIntercept, value);
      }
  	}
    	public bool HasRescaleSlope
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.RescaleSlope);
    		}
 		}
  	public decimal RescaleSlope
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.RescaleSlope);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.RescaleSlope, value);
      }
  	}
    	/// <summary>
    	/// The three rescale members follow the Has-then-value pattern used above, and reading them
    	/// does not add elements.
    	/// </summary>
    	public bool HasRescaleType
		{
    		get 
    		{
        		return BaseElementList.Exists(VrDictionary.Tags.RescaleType);
    		}
 		}
  	public string RescaleType
		{
    	get
      {
      	return GetString(VrDictionary.Tags.RescaleType);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.RescaleType, VR.LO, value);
      }
  	}
	}
}
namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// View over one sequence element rather than a whole list: the parameterless constructor
	/// starts from the MotionSynchronizationSequence tag, and the other accepts only an element
	/// that carries that tag.
	/// </summary>
	public sealed class MotionSynchronizationSequenceIOD : SQIOD 
	{
  	public MotionSynchronizationSequenceIOD() : base(VrDictionary.Tags.MotionSynchronizationSequence)
		{
  	}
  	public MotionSynchronizationSequenceIOD(Element e) : base(e) 
		{
      // These checks run after the base constructor has already been given e. A null element
      // raises ArgumentNullException, and an element with any other tag raises
      // ApplicationException, so the object never wraps a foreign sequence.
      if (e == null)
        throw new ArgumentNullException("e");
      
      if (e.Tag != VrDictionary.Tags.MotionSynchronizationSequence)
        throw new ApplicationException("Invalid Element for Motion_Synchronization_Sequence");
  	}
  	/// <summary>
  	/// The string setters below differ only in representation: CS for the two coded fields, ST for
  	/// the description and SH for the source ID; each rejects null first.
  	/// </summary>
  	public string RespiratoryMotionCompensationTechnique
		{
    	get
      {
      	return GetString(VrDictionary.Tags.RespiratoryMotionCompensationTechnique);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.RespiratoryMotionCompensationTechnique, VR.CS, value);
      }
  	}
  	public string RespiratorySignalSource
		{
    	get
      {
      	return GetString(VrDictionary.Tags.RespiratorySignalSource);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.RespiratorySignalSource, VR.CS, value);
      }
  	}
  	public string RespiratoryMotionCompensationTechniqueDescription
		{
    	get
      {
      	return GetString(VrDictionary.Tags.RespiratoryMotionCompensationTechniqueDescription);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.RespiratoryMotionCompensationTechniqueDescription, VR.ST, value);
      }
  	}
  	public string RespiratorySignalSourceID
		{
    	get
      {
      	return GetString(VrDictionary.Tags.RespiratorySignalSourceID);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.RespiratorySignalSourceID, VR.SH, value);
      }
  	}
	}
}
namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Macro view over an element list that covers acquisition timing, references to other
	/// instances, MR field and safety values, and comments.
	/// </summary>
	public sealed class MRImageandSpectroscopyInstanceMacroIOD : IODLegacy 
	{
  	public MRImageandSpectroscopyInstanceMacroIOD()
		{
  	}
  	public MRImageandSpectroscopyInstanceMacroIOD(ElementList el) : base(el) 
		{
  	}
  	public int AcquisitionNumber
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.AcquisitionNumber);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.AcquisitionNumber, value);
      }
  	}
  	/// <summary>
  	/// The property spells Datetime in lower case but maps the AcquisitionDateTime tag through
  	/// GetDateTime and SetDateTime.
  	/// </summary>
  	public DateTime AcquisitionDatetime
		{
    	get
      {
      	return GetDateTime(VrDictionary.Tags.AcquisitionDateTime);
      }
      
    	set
      {
        SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value);
      }
  	}
  	/// <summary>
  	/// Duration is read and written as double, unlike the decimal fields further down.
  	/// </summary>
  	public double AcquisitionDuration
		{
    	get
      {
      	return GetDouble(VrDictionary.Tags.AcquisitionDuration);
      }
      
    	set
      {
        SetDouble(VrDictionary.Tags.AcquisitionDuration, value);
      }
  	}
  	/// <summary>
  	/// Each referenced-sequence getter adds an empty SQ element under its tag when absent, then
  	/// wraps it as a sequence of SOP instance reference macros. A second read finds the element
  	/// added by the first, so repeated reads do not pile up elements.
  	/// </summary>
  	public SequenceIOD<SOPInstanceReferenceMacroIOD> ReferencedRawDataSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ReferencedRawDataSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ReferencedRawDataSequence, VR.SQ));
      			}
      			return new SequenceIOD<SOPInstanceReferenceMacroIOD>(elist.Get(VrDictionary.Tags.ReferencedRawDataSequence), 0);
    		}
  	}
  	public SequenceIOD<SOPInstanceReferenceMacroIOD> ReferencedWaveformSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ReferencedWaveformSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ReferencedWaveformSequence, VR.SQ));
      			}
      			return new SequenceIOD<SOPInstanceReferenceMacroIOD>(elist.Get(VrDictionary.Tags.ReferencedWaveformSequence), 0);
    		}
  	}
  	/// <summary>
  	/// Image evidence and source evidence sequences use separate tags, so items added to one are
  	/// not visible through the other.
  	/// </summary>
  	public SequenceIOD<SOPInstanceReferenceMacroIOD> ReferencedImageEvidenceSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ReferencedImageEvidenceSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ReferencedImageEvidenceSequence, VR.SQ));
      			}
      			return new SequenceIOD<SOPInstanceReferenceMacroIOD>(elist.Get(VrDictionary.Tags.ReferencedImageEvidenceSequence), 0);
    		}
  	}
  	public SequenceIOD<SOPInstanceReferenceMacroIOD> SourceImageEvidenceSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.SourceImageEvidenceSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.SourceImageEvidenceSequence, VR.SQ));
      			}
      			return new SequenceIOD<SOPInstanceReferenceMacroIOD>(elist.Get(VrDictionary.Tags.SourceImageEvidenceSequence), 0);
    		}
  	}
  	public SequenceIOD<SOPInstanceReferenceMacroIOD> ReferencedGrayscalePresentationStateSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ReferencedGrayscalePresentationStateSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ReferencedGrayscalePresentationStateSequence, VR.SQ));
      			}
      			return new SequenceIOD<SOPInstanceReferenceMacroIOD>(elist.Get(VrDictionary.Tags.ReferencedGrayscalePresentationStateSequence), 0);
    		}
  	}
  	public string ContentQualification
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ContentQualification);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ContentQualification, VR.CS, value);
      }
  	}
  	/// <summary>
  	/// Coded string fields such as the nucleus and k-space filtering are stored as CS; the
  	/// description fields below use LO and the comments LT.
  	/// </summary>
  	public string ResonantNucleus
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ResonantNucleus);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ResonantNucleus, VR.CS, value);
      }
  	}
  	public string kSpaceFiltering
		{
    	get
      {
      	return GetString(VrDictionary.Tags.KSpaceFiltering);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.KSpaceFiltering, VR.CS, value);
      }
  	}
  	/// <summary>
  	/// This macro also exposes MagneticFieldStrength; MRImageModuleIOD maps the same tag, so both
  	/// write one element when built over the same list.
  	/// </summary>
  	public decimal MagneticFieldStrength
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.MagneticFieldStrength);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.MagneticFieldStrength, value);
      }
  	}
  	public string ApplicableSafetyStandardAgency
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ApplicableSafetyStandardAgency);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ApplicableSafetyStandardAgency, VR.CS, value);
      }
  	}
  	public string ApplicableSafetyStandardDescription
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ApplicableSafetyStandardDescription);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ApplicableSafetyStandardDescription, VR.LO, value);
      }
  	}
  	/// <summary>
  	/// LT lets the comment hold longer free text than the LO and SH fields above.
  	/// </summary>
  	public string ImageComments
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ImageComments);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ImageComments, VR.LT, value);
      }
  	}
	}
}
namespace Meltavex.Common.DicomData.Iod
{
	public sealed class MRImageDescriptionMacroIOD : IODLegacy 
	{
  	public MRImageDescriptionMacroIOD()
		{
  	}
  	public MRImageDescriptionMacroIOD(ElementList el) : base(el) 
		{
  	}
  	public string ComplexImageComponent
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ComplexImageComponent);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ComplexImageComponent, VR.CS, value);
      }
  	}
  	public string AcquisitionContrast
		{
    	get
      {
      	return GetString(VrDictionary.Tags.AcquisitionContrast);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.AcquisitionContrast, VR.CS, value);
      }
  	}
	}
}
namespace Meltavex.Common.DicomData.Iod
{
		/// <summary>
		/// MR image view whose module properties, like those of the mammography class, each build a
		/// new wrapper over the shared elist.
		/// </summary>
		public sealed class MRImageIOD : ImageIOD
		{
    		public MRImageIOD() : base()
    		{
    		}
    
    		public MRImageIOD(ElementList el) : base(el) 
    		{
    		}
    		/// <summary>
			/// For creation
			/// </summary>
			public MRImageIOD(int rows, int cols) 
    		{
        		// Each of these two lines builds its own ImagePixelModule wrapper, and both write
        		// into the same elist, so the two values end up side by side in one list.
        		ImagePixelModule.Rows = rows;
        		ImagePixelModule.Columns = cols;
        
        		// set mandatory data
        		SOPCommonModule.SOPClassUID = WellKnownASNs.MRImageStorage;
        		// The numeric argument passes unchanged to Uid.Generate, which produces the
        		// instance UID stored under SOPInstanceUID.
        		SOPCommonModule.SOPInstanceUID  = Uid.Generate(114368ul);
        		// Added to the character set list returned by SOPCommonModule rather than
        		// assigned, so the list keeps any values that were already there.
        		SOPCommonModule.SpecificCharacterSet.Add(CharacterSet.CharacterSets.IsoIr100);
    		}
			
			/// <summary>
			/// FrameOfReferenceModuleIOD and ContrastBolusModuleIOD are the same types the
			/// mammography class uses, applied to this object's own list.
			/// </summary>
			public FrameOfReferenceModuleIOD FrameOfReferenceModule
			{
  			get
				{
    				return new FrameOfReferenceModuleIOD(elist);		
  			}
			}
			public ImagePlaneModuleIOD ImagePlaneModule
			{
  			get
				{
    				return new ImagePlaneModuleIOD(elist);		
  			}
			}
			public ContrastBolusModuleIOD ContrastBolusModule
			{
  			get
				{
    				return new ContrastBolusModuleIOD(elist);		
  			}
			}
			public MRImageModuleIOD MRImageModule
			{
  			get
				{
    				return new MRImageModuleIOD(elist);		
  			}
			}
			public OverlayPlaneModuleIOD OverlayPlaneModule
			{
  			get
				{
    				return new OverlayPlaneModuleIOD(elist);		
  			}
			}
			public VOILUTModuleIOD VOILUTModule
			{
  			get
				{
    				return new VOILUTModuleIOD(elist);		
  			}
			}
		}
}
namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// MR image module: pixel description, MR acquisition parameters, cardiac gating values, coil
	/// names and anatomy sequences, each mapped to one tag.
	/// </summary>
	public sealed class MRImageModuleIOD : IODLegacy 
	{
  	public MRImageModuleIOD()
		{
  	}
  	public MRImageModuleIOD(ElementList el) : base(el) 
		{
  	}
  	/// <summary>
  	/// A missing ImageType tag is first added as an empty CS element and then wrapped, so callers
  	/// can fill its values through the returned object.
  	/// </summary>
  	public ImageTypeIOD ImageType
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ImageType))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
      			}
      			return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
    		}
  	}
  	public int SamplesPerPixel
		{
    	get
      {
      	return GetUShort(VrDictionary.Tags.SamplesPerPixel);
      }
      
    	set
      {
        SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
      }
  	}
  	public string PhotometricInterpretation
		{
    	get
      {
      	return GetString(VrDictionary.Tags.PhotometricInterpretation);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
      }
  	}
  	/// <summary>
  	/// Only 8, 16 and 32 are accepted; for example, 12 raises ArgumentException before anything is
  	/// stored. UpdatePixelDataVr runs after SetUShort, so it sees the new width, and writing the
  	/// tag by any other route skips that call.
  	/// </summary>
  	public int BitsAllocated
		{
    	get
      {
      	return GetUShort(VrDictionary.Tags.BitsAllocated);
      }
      
    	set
      {
        if (value != 8 && value != 16 && value != 32)
        {
          throw new ArgumentException(" Invalid argument");
        }
        SetUShort(VrDictionary.Tags.BitsAllocated, value);
        UpdatePixelDataVr();
      }
  	}
  	/// <summary>
  	/// Unlike BitsAllocated, this setter checks no range and makes no pixel data call, so a value
  	/// larger than BitsAllocated is stored as given.
  	/// </summary>
  	public int BitsStored
		{
    	get
      {
      	return GetUShort(VrDictionary.Tags.BitsStored);
      }
      
    	set
      {
        SetUShort(VrDictionary.Tags.BitsStored, value);
      }
  	}
  	/// <summary>
  	/// Multi-valued CS lists: each getter creates an empty element on a miss and returns a
  	/// StringList over it, so values are added through the list object rather than by assignment.
  	/// </summary>
  	public StringList ScanningSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ScanningSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ScanningSequence, VR.CS));
      			}
      			return new StringList(elist.Get(VrDictionary.Tags.ScanningSequence));
    		}
  	}
  	public StringList SequenceVariant
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.SequenceVariant))
      			{
      				elist.Add(new Element(VrDictionary.Tags.SequenceVariant, VR.CS));
      			}
      			return new StringList(elist.Get(VrDictionary.Tags.SequenceVariant));
    		}
  	}
  	public StringList ScanOptions
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.ScanOptions))
      			{
      				elist.Add(new Element(VrDictionary.Tags.ScanOptions, VR.CS));
      			}
      			return new StringList(elist.Get(VrDictionary.Tags.ScanOptions));
    		}
  	}
  	public string MRAcquisitionType
		{
    	get
      {
      	return GetString(VrDictionary.Tags.MRAcquisitionType);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.MRAcquisitionType, VR.CS, value);
      }
  	}
  	/// <summary>
  	/// Timing values such as repetition, echo, inversion and trigger time are decimal, while counts
  	/// such as EchoTrainLength go through GetInteger.
  	/// </summary>
  	public decimal RepetitionTime
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.RepetitionTime);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.RepetitionTime, value);
      }
  	}
  	public decimal EchoTime
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.EchoTime);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.EchoTime, value);
      }
  	}
  	public int EchoTrainLength
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.EchoTrainLength);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.EchoTrainLength, value);
      }
  	}
  	public decimal InversionTime
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.InversionTime);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.InversionTime, value);
      }
  	}
  	public decimal TriggerTime
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.TriggerTime);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.TriggerTime, value);
      }
  	}
  	public string SequenceName
		{
    	get
      {
      	return GetString(VrDictionary.Tags.SequenceName);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.SequenceName, VR.SH, value);
      }
  	}
  	/// <summary>
  	/// True only when the stored text, trimmed and upper-cased, equals YES: " yes " gives true,
  	/// while "Y" or "NO" gives false. The setter writes YES or NO with elist.Add rather than
  	/// SetString.
  	/// </summary>
  	public bool AngioFlag
		{
    	get
      {
      	if ((GetString(VrDictionary.Tags.AngioFlag).Trim().ToUpper() == "YES"))
      	{
      		return true;
      	}
      	return false;
      }
      
    	set
      {
        string flag = (value ? "YES" : "NO");
        elist.Add(new Element(VrDictionary.Tags.AngioFlag, VR.CS, flag));
      }
  	}
  	public decimal NumberofAverages
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.NumberOfAverages);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.NumberOfAverages, value);
      }
  	}
  	public decimal ImagingFrequency
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.ImagingFrequency);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.ImagingFrequency, value);
      }
  	}
  	public string ImagedNucleus
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ImagedNucleus);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ImagedNucleus, VR.SH, value);
      }
  	}
  	/// <summary>
  	/// The singular property maps the EchoNumbers tag as an IS element; a missing tag is created
  	/// empty before the IntegerList wraps it.
  	/// </summary>
  	public IntegerList EchoNumber
		{
    	get
      {
        if (!elist.Exists(VrDictionary.Tags.EchoNumbers))
        {
        	elist.Add(new Element(VrDictionary.Tags.EchoNumbers, VR.IS));
        }
        return new IntegerList(elist.Get(VrDictionary.Tags.EchoNumbers));
      }
  	}
  	/// <summary>
  	/// The same tag is also mapped by MRImageandSpectroscopyInstanceMacroIOD.MagneticFieldStrength,
  	/// so the two properties read one element when they share a list.
  	/// </summary>
  	public decimal MagneticFieldStrength
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.MagneticFieldStrength);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.MagneticFieldStrength, value);
      }
  	}
  	public decimal SpacingBetweenSlices
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.SpacingBetweenSlices);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.SpacingBetweenSlices, value);
      }
  	}
  	public int NumberofPhaseEncodingSteps
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.NumberOfPhaseEncodingSteps);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.NumberOfPhaseEncodingSteps, value);
      }
  	}
  	public decimal PercentSampling
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.PercentSampling);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.PercentSampling, value);
      }
  	}
  	public decimal PercentPhaseFieldofView
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.PercentPhaseFieldOfView);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.PercentPhaseFieldOfView, value);
      }
  	}
  	public decimal PixelBandwidth
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.PixelBandwidth);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.PixelBandwidth, value);
      }
  	}
  	public int NominalInterval
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.NominalInterval);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.NominalInterval, value);
      }
  	}
  	/// <summary>
  	/// Same YES/NO handling as AngioFlag: the getter trims and upper-cases before comparing, and
  	/// the setter adds a CS element holding the chosen word.
  	/// </summary>
  	public bool BeatRejectionFlag
		{
    	get
      {
      	if ((GetString(VrDictionary.Tags.BeatRejectionFlag).Trim().ToUpper() == "YES"))
      	{
      		return true;
      	}
      	return false;
      }
      
    	set
      {
        string flag = (value ? "YES" : "NO");
        elist.Add(new Element(VrDictionary.Tags.BeatRejectionFlag, VR.CS, flag));
      }
  	}
  	/// <summary>
  	/// The RR range, interval counts, skip beats, heart rate and image count are all plain
  	/// integers, read and written through GetInteger and SetInteger with no range checks.
  	/// </summary>
  	public int LowRRValue
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.LowRRValue);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.LowRRValue, value);
      }
  	}
  	public int HighRRValue
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.HighRRValue);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.HighRRValue, value);
      }
  	}
  	public int IntervalsAcquired
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.IntervalsAcquired);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.IntervalsAcquired, value);
      }
  	}
  	public int IntervalsRejected
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.IntervalsRejected);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.IntervalsRejected, value);
      }
  	}
  	/// <summary>
  	/// PVCRejection is stored as LO; like the other string setters here, it rejects null before
  	/// writing.
  	/// </summary>
  	public string PVCRejection
		{
    	get
      {
      	return GetString(VrDictionary.Tags.PvcRejection);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.PvcRejection, VR.LO, value);
      }
  	}
  	public int SkipBeats
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.SkipBeats);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.SkipBeats, value);
      }
  	}
  	public int HeartRate
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.HeartRate);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.HeartRate, value);
      }
  	}
  	public int CardiacNumberofImages
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.CardiacNumberOfImages);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.CardiacNumberOfImages, value);
      }
  	}
  	public int TriggerWindow
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.TriggerWindow);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.TriggerWindow, value);
      }
  	}
  	public decimal ReconstructionDiameter
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.ReconstructionDiameter);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.ReconstructionDiameter, value);
      }
  	}
  	public string ReceiveCoilName
		{
    	get
      {
      	return GetString(VrDictionary.Tags.ReceiveCoilName);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.ReceiveCoilName, VR.SH, value);
      }
  	}
  	public string TransmitCoilName
		{
    	get
      {
      	return GetString(VrDictionary.Tags.TransmitCoilName);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.TransmitCoilName, VR.SH, value);
      }
  	}
  	/// <summary>
  	/// A missing AcquisitionMatrix is added as an empty US element, and the IntegerList then lets
  	/// callers fill in its several values.
  	/// </summary>
  	public IntegerList AcquisitionMatrix
		{
    	get
      {
        if (!elist.Exists(VrDictionary.Tags.AcquisitionMatrix))
        {
        	elist.Add(new Element(VrDictionary.Tags.AcquisitionMatrix, VR.US));
        }
        return new IntegerList(elist.Get(VrDictionary.Tags.AcquisitionMatrix));
      }
  	}
  	public string InplanePhaseEncodingDirection
		{
    	get
      {
      	return GetString(VrDictionary.Tags.InPlanePhaseEncodingDirection);
      }
    	set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        SetString(VrDictionary.Tags.InPlanePhaseEncodingDirection, VR.CS, value);
      }
  	}
  	public decimal FlipAngle
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.FlipAngle);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.FlipAngle, value);
      }
  	}
  	public decimal SAR
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.Sar);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.Sar, value);
      }
  	}
  	/// <summary>
  	/// Third flag with the same rule: only YES, after trimming and upper-casing, reads as true.
  	/// </summary>
  	public bool VariableFlipAngleFlag
		{
    	get
      {
      	if ((GetString(VrDictionary.Tags.VariableFlipAngleFlag).Trim().ToUpper() == "YES"))
      	{
      		return true;
      	}
      	return false;
      }
      
    	set
      {
        string flag = (value ? "YES" : "NO");
        elist.Add(new Element(VrDictionary.Tags.VariableFlipAngleFlag, VR.CS, flag));
      }
  	}
  	public decimal DBDT
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.Dbdt);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.Dbdt, value);
      }
  	}
  	/// <summary>
  	/// Temporal position identifier and count are integers, while the resolution is decimal.
  	/// </summary>
  	public int TemporalPositionIdentifier
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.TemporalPositionIdentifier);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.TemporalPositionIdentifier, value);
      }
  	}
  	public int NumberofTemporalPositions
		{
    	get
      {
      	return GetInteger(VrDictionary.Tags.NumberOfTemporalPositions);
      }
      
    	set
      {
        SetInteger(VrDictionary.Tags.NumberOfTemporalPositions, value);
      }
  	}
  	public decimal TemporalResolution
		{
    	get
      {
      	return GetDecimal(VrDictionary.Tags.TemporalResolution);
      }
      
    	set
      {
        SetDecimal(VrDictionary.Tags.TemporalResolution, value);
      }
  	}
  	/// <summary>
  	/// Both anatomy getters add an empty SQ element when their tag is absent and return a typed
  	/// sequence view over it; repeated reads reuse that element.
  	/// </summary>
  	public AnatomicRegionSequenceIOD AnatomicRegionSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
      			}
      			return new AnatomicRegionSequenceIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
    		}
  	}
  	public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureSequence
		{
    		get
    		{
      			if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
      			{
      				elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
      			}
      			return new PrimaryAnatomicStructureSequenceIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
    		}
  	}
	}
}
