namespace Meltavex.Common.DicomData.Iod { 
    /// <summary>
    /// PS3.3 2007 - Section A.35.1
    /// Basic Structured Report IOD
    /// </summary>
    public sealed class BasicTextStructuredReportIOD
        : IODLegacy {

        /// <summary>
        /// No-op constructor.
        /// </summary>
        public BasicTextStructuredReportIOD() {
        }

        /// <summary>
        /// Constructor that wraps an element list
        /// </summary>
        /// <param name="el">List of elements to wrap.</param>
        public BasicTextStructuredReportIOD(ElementList el)
            : base(el) {
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The Patient Module
        /// </summary>
        public PatientModuleIOD PatientModule {
            get {
                // Each module wrapper is built afresh over the same element list, so changes made
                // through any module land in this one list and nothing is cached between calls.
                return new PatientModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The SpecimenIdentification Module
        /// </summary>
        public SpecimenIdentificationModule SpecimenIdentification {
            get {
                return new SpecimenIdentificationModule(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The ClinicalTrialSubject Module
        /// </summary>
        public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule {
            get {
                // Modules share attributes through the one list, so a tag written by one module is
                // seen by any other module that reads it.
                return new ClinicalTrialSubjectModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The GeneralStudy Module
        /// </summary>
        public GeneralStudyModuleIOD GeneralStudyModule {
            get {
                return new GeneralStudyModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The PatientStudy Module
        /// </summary>
        public PatientStudyModuleIOD PatientStudyModule {
            get {
                return new PatientStudyModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The ClinicalTrialStudy Module
        /// </summary>
        public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule {
            get {
                return new ClinicalTrialStudyModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The SRDocumentSeries Module
        /// </summary>
        public SRDocumentSeriesModule SRDocumentSeries {
            get {
                return new SRDocumentSeriesModule(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The ClinicalTrialSeries Module
        /// </summary>
        public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule {
            get {
                return new ClinicalTrialSeriesModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The GeneralEquipment Module
        /// </summary>
        public GeneralEquipmentModuleIOD GeneralEquipmentModule {
            get {
                return new GeneralEquipmentModuleIOD(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The SRDocumentGeneral Module
        /// </summary>
        public SRDocumentGeneralModule SRDocumentGeneral {
            get {
                return new SRDocumentGeneralModule(elist);
            }
        }

        /// <summary>
        /// PS3.3 2007 - Table A.35-1
        /// The SOPCommon Module
        /// </summary>
        public SOPCommonModuleIOD SOPCommonModule {
            get {
                return new SOPCommonModuleIOD(elist);
            }
        }
    }
}
