/*
 * Builds the element list for a Stored Print object, either from scratch for a given study, series
 * and modality, or by wrapping an existing list. The building constructor writes each attribute it
 * sets, most of them as empty strings, and then sets the SOP class and a newly generated instance
 * UID. Afterwards the module properties give typed views over the same list, with a new view
 * object for each access. The class is marked Obsolete, so any use raises a compiler warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    /// <summary>
    /// Stored Print IOD allows setting and getting information from the new image to be created.
    /// </summary>
    [Obsolete("Stored Print objects are RETIRED.")]
    public sealed class StoredPrintIOD: IODLegacy
    {

        /// <summary>
        /// Constructor creates element list for use in interface.
        /// </summary>
        /// <param name="studyInstanceUID">
        /// Study Instance UID of the images being printed.
        /// </param>
        /// <param name="seriesInstanceUID">
        /// Series Instance UID of the images being printed.
        /// </param>
        /// <param name="modality">
        /// Modality of the series of the images being printed.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Null Uid.
        /// </exception>
        public StoredPrintIOD(
            Uid studyInstanceUID,
            Uid seriesInstanceUID, 
            string modality)
        {
            // There is no explicit base call, so the parameterless base constructor runs first, as
            // C# requires. Both UIDs are checked here because they are converted with ToString
            // below. Modality is not checked and goes straight to SetString.
            if (studyInstanceUID == null)
            {
                throw new ArgumentNullException("studyInstanceUID");
            }
            if (seriesInstanceUID == null)
            {
                throw new ArgumentNullException("seriesInstanceUID");
            }

            // Patient module
            SetString(VrDictionary.Tags.PatientsName, VR.PN, string.Empty);
            // Writing empty values makes the patient attributes present in the list but without
            // content. For example, PatientId is written as an empty LO string rather than left
            // out.
            SetString(VrDictionary.Tags.PatientId, VR.LO, string.Empty);
            SetString(VrDictionary.Tags.PatientsBirthDate, VR.DA, string.Empty);
            SetString(VrDictionary.Tags.PatientsSex, VR.CS, string.Empty);

            // General study module
            SetString(VrDictionary.Tags.StudyInstanceUid, VR.UI, studyInstanceUID.ToString());
            // In the study module only the study UID has a real value. Date, time, referring
            // physician, study ID and accession number are all written empty.
            SetString(VrDictionary.Tags.StudyDate, VR.DA, string.Empty);
            SetString(VrDictionary.Tags.StudyTime, VR.TM, string.Empty);
            SetString(VrDictionary.Tags.ReferringPhysiciansName, VR.PN, string.Empty);
            SetString(VrDictionary.Tags.StudyId, VR.SH, string.Empty);
            SetString(VrDictionary.Tags.AccessionNumber, VR.SH, string.Empty);

            // General series module
            SetString(VrDictionary.Tags.Modality, VR.CS, modality);
            // The UID is written as a UI string through SetString rather than through SetUid.
            SetString(VrDictionary.Tags.SeriesInstanceUid, VR.UI, seriesInstanceUID.ToString());
            SetString(VrDictionary.Tags.SeriesNumber, VR.IS, string.Empty);

            // General equipment module
            SetString(VrDictionary.Tags.Manufacturer, VR.LO, string.Empty);

            // Stored Print module
            SetString(VrDictionary.Tags.SopClassUid, VR.UI, (string)(Uid)WellKnownASNs.StoredPrintStorageRETIRED);
            // The SOP class on the line above is written by casting the well-known ASN to Uid and
            // then to string, so it can go through SetString as a UI value. The instance UID is
            // generated here and written the same way.
            SetString(VrDictionary.Tags.SopInstanceUid, VR.UI, Uid.Generate(114368ul).ToString());

        }

        /// <summary>
        /// Constructor to wrap an Element List.
        /// </summary>
        /// <param name="elist"></param>
        public StoredPrintIOD(ElementList elist) : base(elist) {}

        #region Modules

        /// <summary>
        /// Each module getter builds a new wrapper around elist on every call, so nothing is cached
        /// between accesses.
        /// </summary>
        public PatientModuleIOD PatientModule
        {
            get { return new PatientModuleIOD(elist); }
        }
        public ClinicalTrialSubjectModuleIOD ClinicalTrialSubjectModule
        {
            get { return new ClinicalTrialSubjectModuleIOD(elist); }
        }
        public GeneralStudyModuleIOD GeneralStudyModule
        {
            get { return new GeneralStudyModuleIOD(elist); }
        }
        public PatientStudyModuleIOD PatientStudyModule
        {
            get { return new PatientStudyModuleIOD(elist); }
        }
        public ClinicalTrialStudyModuleIOD ClinicalTrialStudyModule
        {
            get { return new ClinicalTrialStudyModuleIOD(elist); }
        }
        public GeneralSeriesModuleIOD GeneralSeriesModule
        {
            get { return new GeneralSeriesModuleIOD(elist); }
        }
        public ClinicalTrialSeriesModuleIOD ClinicalTrialSeriesModule
        {
            get { return new ClinicalTrialSeriesModuleIOD(elist); }
        }
        public GeneralEquipmentModuleIOD GeneralEquipmentModule
        {
            get { return new GeneralEquipmentModuleIOD(elist); }
        }
        public PrinterCharacteristicsModuleIOD PrinterCharacteristicsModule
        {
            get { return new PrinterCharacteristicsModuleIOD(elist); }
        }
        public FilmBoxModuleIOD FilmBoxModule
        {
            get { return new FilmBoxModuleIOD(elist); }
        }
        /// <summary>
        /// The list modules use shorter property names without the Module suffix but follow the
        /// same pattern as the other getters.
        /// </summary>
        public ImageBoxListModuleIOD ImageBoxList
        {
            get { return new ImageBoxListModuleIOD(elist); }
        }
        public AnnotationListModuleIOD AnnotationList
        {
            get { return new AnnotationListModuleIOD(elist); }
        }
        public ImageOverlayBoxListModuleIOD ImageOverlayBoxList
        {
            get { return new ImageOverlayBoxListModuleIOD(elist); }
        }
        public PresentationLUTListModuleIOD PresentationLUTList
        {
            get { return new PresentationLUTListModuleIOD(elist); }
        }
        public SOPCommonModuleIOD SOPCommonModule
        {
            get { return new SOPCommonModuleIOD(elist); }
        }

        #endregion
    }
}
