/*
 * Base for hard-copy image objects, grouping the patient, study, series, equipment, image and SOP
 * common modules over one element list.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
public class HardcopyIOD : IODLegacy
{
    /// <summary>
    /// The parameterless constructor is used when building a new object, as the color image
    /// constructor does; the other wraps an existing list.
    /// </summary>
    public HardcopyIOD() : base() {}
    
	public HardcopyIOD (ElementList elist) : base(elist)
	{
	}
	
	/// <summary>
	/// Each module property builds a fresh wrapper over the same element list on every access, so
	/// all modules read and write one shared set of elements.
	/// </summary>
	public PatientModuleIOD PatientModule{
	    get { return new PatientModuleIOD(elist); }
	}
	
	public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule{
	    get { return new ClinicalTrialSubjectModuleIOD(elist); }
	}
	
	public GeneralStudyModuleIOD GeneralStudyModule{
	    get { return new GeneralStudyModuleIOD(elist); }
	}
	
	public PatientStudyModuleIOD PatientStudyModule{
	    get { return new PatientStudyModuleIOD(elist);}
	}
	
	public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule{
	    get { return new ClinicalTrialStudyModuleIOD(elist);}
	}
	
	public GeneralSeriesModuleIOD GeneralSeriesModule{
	    get { return new GeneralSeriesModuleIOD(elist); }
	}
	
	public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule{
	    get { return new ClinicalTrialSeriesModuleIOD(elist); }
	}
	
	public GeneralEquipmentModuleIOD GeneralEquipmentModule{
	    get { return new GeneralEquipmentModuleIOD(elist); }
	}
	
	public HardcopyEquipmentModuleIOD HardcopyEquipmentModule{
	    get { return new HardcopyEquipmentModuleIOD(elist); }
	}
	
	public GeneralImageModuleIOD GeneralImageModule{
	    get { return new GeneralImageModuleIOD(elist); }
	}
	
	public SOPCommonModuleIOD SOPCommonModule{
	    get { return new SOPCommonModuleIOD(elist); }
	}
}
}
