/*
 * Assembles the modules of a mammography CAD structured report on top of ImageIOD. Each property
 * builds a new module wrapper around this object's elist on every access and hands it the same
 * elist reference. Nothing is cached, so module objects can be created freely and dropped after
 * use.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// based on DICOM Supplement 131: Mammography Computer-Assisted Detection Structured Reporting Storage SOP Classes
    ///    ( http://medical.nema.org/Dicom/Supps/DrftSupp/sup131_ft.pdf )
    /// Defines Mammography Computer-Assisted Detection Structured Reporting Storage SOP Class for information object
    ///   definition (IOD) of Structured Report Instances created by mammography CAD Systems
    /// </summary>
    public sealed class MammographyCADSRIOD : ImageIOD
    {

        public MammographyCADSRIOD()
            : base()
        {
        }

        public MammographyCADSRIOD(ElementList el)
            : base(el)
        {
        }

        public PatientModuleIOD Patient
        {
            // A fresh PatientModuleIOD comes back on each read, so two reads give two distinct
            // objects built over the same elist.
            get { return new PatientModuleIOD(this.elist); }
        }

        public SpecimenIdentificationModule SpecimenIdentification
        {
            get { return new SpecimenIdentificationModule(this.elist); }
        }

        public ClinicalTrialSubjectModuleIOD ClinicalTrialSubject
        {
            get { return new ClinicalTrialSubjectModuleIOD(this.elist); }
        }

        public GeneralStudyModuleIOD GeneralStudy
        {
            get { return new GeneralStudyModuleIOD(this.elist); }
        }

        public PatientStudyModuleIOD PatientStudy
        {
            get { return new PatientStudyModuleIOD(this.elist); }
        }

        public ClinicalTrialStudyModuleIOD ClinicalTrialStudy
        {
            get { return new ClinicalTrialStudyModuleIOD(this.elist); }
        }

        /// <summary>
        /// The SR series, general and content modules are built the same way, each over the same
        /// elist reference.
        /// </summary>
        public SRDocumentSeriesModule SRDocumentSeries
        {
            get { return new SRDocumentSeriesModule(this.elist); }
        }

        public GeneralEquipmentModuleIOD GeneralEquipment
        {
            get { return new GeneralEquipmentModuleIOD(this.elist); }
        }

        public SRDocumentGeneralModule SRDocumentGeneral
        {
            get { return new SRDocumentGeneralModule(this.elist); }
        }

        public SRDocumentContentModuleIOD SRDocumentContentModule
        {
            get { return new SRDocumentContentModuleIOD(this.elist); }
        }


        public SOPCommonModuleIOD SOPCommon
        {
            get { return new SOPCommonModuleIOD(this.elist); }
        }

    }
}
