namespace Meltavex.Common.DicomData.Iod
{
   /// <summary>
   /// RawDataIOD
   /// </summary>
   public sealed class RawDataIOD : IODLegacy
   {
      /// <summary>Default constructor that creates an empty ElementList</summary>
      public RawDataIOD() { }


      /// <summary>Creates an Information Object Definition with a specified ElementList</summary>
      /// <param name="el">ElementList</param>
      public RawDataIOD(ElementList el) : base(el) { }

      /// <summary>
      /// Defines the PatientModule
      /// </summary>     
      public PatientModuleIOD PatientModule
      {
         // Each module accessor returns a new wrapper over the same element list, so writes
         // through any module change this object directly.
         get { return new PatientModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the Specimen Identification Module
      /// </summary>
      public SpecimenIdentificationModule SpecimenIdentification
      {
         // The specimen module shares the same element list as the other modules.
         get { return new SpecimenIdentificationModule(elist); }
      }

      /// <summary>
      /// Defines the Clinical Trial Subject Module
      /// </summary>
      public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule
      {
         get { return new ClinicalTrialSubjectModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the General Study Module
      /// </summary>
      public GeneralStudyModuleIOD GeneralStudyModule
      {
         get { return new GeneralStudyModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the PatientStudyModule
      /// </summary>     
      public PatientStudyModuleIOD PatientStudyModule
      {
         get { return new PatientStudyModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the ClinicalTrialStudyModule
      /// </summary>     
      public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule
      {
         get { return new ClinicalTrialStudyModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the GeneralSeriesModule
      /// </summary>     
      public GeneralSeriesModuleIOD GeneralSeriesModule
      {
         get { return new GeneralSeriesModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the ClinicalTrialSeriesModule
      /// </summary>     
      public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule
      {
         get { return new ClinicalTrialSeriesModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the FrameOfReferenceModule
      /// </summary>     
      public FrameOfReferenceModuleIOD FrameOfReferenceModule
      {
         get { return new FrameOfReferenceModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the SynchronizationModule
      /// </summary>     
      public SynchronizationModuleIOD SynchronizationModule
      {
         get { return new SynchronizationModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the GeneralEquipmentModule
      /// </summary>     
      public GeneralEquipmentModuleIOD GeneralEquipmentModule
      {
         get { return new GeneralEquipmentModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the Acquisition Context Module
      /// </summary>
      public AcquisitionContextModuleIOD AcquisitionContextModule
      {
         get { return new AcquisitionContextModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the Raw Data Module
      /// </summary>
      public RawDataModuleIOD RawDataModule
      {
         // The raw data module shares the same element list, so its tags sit beside those of the
         // other modules.
         get { return new RawDataModuleIOD(elist); }
      }

      /// <summary>
      /// Defines the SOPCommonModule
      /// </summary>     
      public SOPCommonModuleIOD SOPCommonModule
      {
         // SOP common fields are written into the same shared element list.
         get { return new SOPCommonModuleIOD(elist); }
      }
   }
}
