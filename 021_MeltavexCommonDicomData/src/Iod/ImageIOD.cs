/*
 * Groups the general image modules as views over one element list. On every read, each property
 * builds a new module object from the base's elist, with no caching, so all the modules are
 * constructed from the same list.
 */
namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for ImageIOD.
	/// </summary>
	public class ImageIOD : IODLegacy
	{
		public ImageIOD()
		{
		}

		public ImageIOD(ElementList el):base(el)
		{
		}

		/// <summary>
		/// Callers holding an earlier PatientModuleIOD get a separate object, also built from the
		/// same list.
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

		public GeneralEquipmentModuleIOD GeneralEquipmentModule
		{
			get
			{
				return new GeneralEquipmentModuleIOD(elist); 
			}

		}

		public GeneralImageModuleIOD GeneralImageModule
		{
			get
			{
				return new GeneralImageModuleIOD(elist);

			}
		}

		public ImagePixelModuleIOD ImagePixelModule
		{
			get
			{
				return new ImagePixelModuleIOD(elist);
			}

		}

		public SOPCommonModuleIOD SOPCommonModule
		{
			get
			{
				return new SOPCommonModuleIOD(elist);
			}
		}

	}
}
