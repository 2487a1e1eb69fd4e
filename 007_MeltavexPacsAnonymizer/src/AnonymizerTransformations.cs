/*
 * Anonymizes one DICOM file in place by reading its patient, study, series and instance values,
 * hashing the source identifiers, and fetching or creating matching anonymized records from a map
 * manager keyed by those hashes. ProcessAnonymizationTransform is the entry point: it resets
 * per-file state, extracts and validates source data, decides whether the file may be anonymized,
 * and then overwrites identifiers, names, dates and descriptions through module wrappers.
 * Presentation-state and structured-report files also have their referenced image and series UIDs
 * remapped with the same keys, so references stay consistent with separately anonymized images.
 * The lazily created managers and tools persist across calls on one instance, while the source
 * fields are overwritten for every file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services.Implementation;
using Meltavex.Instrumentation;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Security;


namespace Meltavex.Pacs.Anonymizer
{
    using DicomFile = Meltavex.Libraries.Dicom.DicomFile;

    /// <summary>
    /// Holds per-file working state in fields, so one instance processes files one at a time and
    /// each ProcessAnonymizationTransform call replaces the previous file's values.
    /// </summary>
    public class AnonymizerTransformations
    {
        /// <summary>
        /// Fills the source data objects from the file and reports which fields were present; the
        /// validator then checks each pair.
        /// </summary>
        private readonly DicomDataExtractor DataExtractor;
        private readonly DicomDataValidator DataValidator;

        #region anonymizer properties
        private int PatientAge { get; set; }
        private DateTime StudyDateTime { get; set; }
        private string StudyDescription { get; set; }
        private string SeriesDescription { get; set; }
        /// <summary>
        /// Hash strings of the source patient, study, series and image identifiers, used as lookup
        /// keys into AnonymizerData.
        /// </summary>
        private string SourcePatientHash { get; set; }
        private string SourceStudyUidHash { get; set; }
        private string SourceSeriesUidHash { get; set; }
        private string SourceImageUidHash { get; set; }
        #endregion
        #region member variables
        private PatientDataManager _patientDataManager;
        
        /// <summary>
        /// Created on first access and then reused for the lifetime of this instance.
        /// </summary>
        private PatientDataManager PatientData
        {
            get
            {
                return _patientDataManager ?? (_patientDataManager = new PatientDataManager());
            }
        }
        private AnonymizedStudyMapManager _anonymizerDataManager;
        
        /// <summary>
        /// Created on first access and reused, so every lookup made while processing a file and its
        /// PR or SR references goes through the same manager object.
        /// </summary>
        private AnonymizedStudyMapManager AnonymizerData
        {
            get
            {
                return _anonymizerDataManager ?? (_anonymizerDataManager = new AnonymizedStudyMapManager());
            }
        }

        private AnonymizeStudySeriesImageInfo _anonStudySeriesImageInfo;

        private AnonymizedPatientInfo _anonPatientInfo;

        private AnonymizerTools _anonymizerTools;
        /// <summary>
        /// Created on first use; supplies group lists, institution names and physician names
        /// derived from the patient name.
        /// </summary>
        public AnonymizerTools Tools
        {
            get
            {
                return _anonymizerTools ?? (_anonymizerTools = new AnonymizerTools());
            }
        }

        #endregion

        #region Source Variables
        private DicomPatientData _srcPatientData;
        private DicomStudyData _srcStudyData;
        private DicomSeriesData _srcSeriesData;
        private DicomDatasetData _srcDatasetData;
        private StudyDataSpecified _specifiedStudyData;
        private SeriesDataSpecified _specifiedSeriesData;
        private PatientDataSpecified _specifiedPatientData;
        private DatasetDataSpecified _specifiedDatasetData;

        private GeneralStudyModuleIOD _studyModule;
        private NRPatientModuleIOD _patientModule;
        private NRGeneralSeriesModuleIOD _seriesModule;
        private NRSOPCommonModuleIOD _commonModule;
        private GeneralImageModuleIOD _orgImageModule;
        private MeltavexGeneralDataIod _meltavexGeneralModule;

        /// <summary>
        /// Passed to ExtractStudyData during extraction and emptied by ResetAnonymizationTransform
        /// before each file.
        /// </summary>
        private readonly Dictionary<int, uint> ExtraElements = new Dictionary<int, uint>();

        #endregion

        /// <summary>
        /// The reset does not touch the extractor or validator, so it can run before they are
        /// created.
        /// </summary>
        public AnonymizerTransformations()
        {
            ResetAnonymizationTransform();
            DataExtractor = new DicomDataExtractor(0U);
            DataValidator = new DicomDataValidator();
        } 

        /// <summary>
        /// Clears the per-file values set by the previous file; PatientAge and the module fields
        /// are not cleared here and are instead reassigned during processing.
        /// </summary>
        private void ResetAnonymizationTransform()
        {
            StudyDateTime = DateTime.MinValue;
            StudyDescription = null;
            SeriesDescription = null;

            SourcePatientHash = null;
            SourceStudyUidHash = null;
            SourceSeriesUidHash = null;
            SourceImageUidHash = null;
            ExtraElements.Clear();
        }
        /// <summary>
        /// Order matters for the hashes at the end: each Extract call fills its source object, and
        /// the hashes are taken from those filled values.
        /// </summary>
        private void IntitalizeIncomingData(DicomFile df)
        {
            // Group and ID are read straight from the file before extraction, so they are
            // available to ExtractPatientData.
            _srcPatientData = new DicomPatientData
            {
                Group = df.GetString(DicomDataset.Tag.NR_PATIENT_GROUP),
                ID = df.GetString(DicomDataset.Tag.PATIENT_ID),
            };

            _specifiedPatientData = DataExtractor.ExtractPatientData(df, _srcPatientData);
            DataValidator.ValidatePatientData(_srcPatientData, _specifiedPatientData);

            _srcStudyData = new DicomStudyData();
            _specifiedStudyData = DataExtractor.ExtractStudyData(df, _srcStudyData, ExtraElements);
            DataValidator.ValidateStudyData(_srcStudyData, _specifiedStudyData);

            _srcSeriesData = new DicomSeriesData();
            _specifiedSeriesData = DataExtractor.ExtractSeriesData(df, _srcSeriesData);
            DataValidator.ValidateSeriesData(_srcSeriesData, _specifiedSeriesData);

            _srcDatasetData = new DicomDatasetData();
            _specifiedDatasetData = DataExtractor.ExtractDatasetData(df, _srcDatasetData);
            DataValidator.ValidateDatasetData(_srcDatasetData, _specifiedDatasetData);

            // The patient key hashes the ID concatenated with the group, so ID "123" in group "A"
            // hashes the string "123A", and the same ID in another group gives a different key.
            SourcePatientHash = AnonymizerTools.UidStringToSha256HashString(_srcPatientData.ID + _srcPatientData.Group);
            SourceStudyUidHash = AnonymizerTools.UidStringToSha256HashString(_srcStudyData.UID);
            SourceSeriesUidHash = AnonymizerTools.UidStringToSha256HashString(_srcSeriesData.UID);
            SourceImageUidHash = AnonymizerTools.UidStringToSha256HashString(_srcDatasetData.UID);
        }

        /// <summary>
        /// Returns false for three cases: the file is already flagged as anonymized, its patient
        /// already looks anonymized, or it belongs to the TeachingFile group.
        /// </summary>
        private bool CheckIfCanAnonymize()
        {
            if (_meltavexGeneralModule.IsAnonymized)
            {
                return false;
            }
            // A patient in one of the anonymization groups whose ID starts with "ANON" counts as
            // already anonymized.
            if (Tools.AnonymizerNames.AnonyminizeGroupList.Contains(_srcPatientData.Group) &&
                _srcPatientData.ID.StartsWith("ANON")) 
            {
                _meltavexGeneralModule.IsAnonymized = true; //this is already anonymized but not marked an anonymized file. Needs correction
                return false;
            } 
            if (_srcPatientData.Group == "TeachingFile")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each call runs reset, extraction, eligibility check, PHI check, record lookup and
        /// finally the writes; an ineligible file returns early with no scrubbing and no completion
        /// log.
        /// </summary>
        public void ProcessAnonymizationTransform(DicomFile df, string fileName)
        {
            var timer = new Stopwatch();
            
            timer.Start();

            // Must run before extraction because ExtractStudyData adds to ExtraElements, which the
            // reset empties.
            ResetAnonymizationTransform();
            IntitalizeIncomingData(df);

            // Built before the eligibility check because CheckIfCanAnonymize reads and may set its
            // IsAnonymized flag.
            _meltavexGeneralModule = new MeltavexGeneralDataIod(df.Dataset);
            if (!CheckIfCanAnonymize())
            {
                return;
            }
            _orgImageModule = new GeneralImageModuleIOD(df.Dataset);
            // Rejects the file only when the burned-in annotation attribute exists and is true;
            // the exception is raised before any anonymized value is written.
            if (_orgImageModule.HasBurnedInAnnotation && _orgImageModule.BurnedInAnnotation)
            {
                var msg = string.Format("Encountered file {0} with PHI data, reject anonymization of SOPInstanceUID: {1}", fileName, _srcDatasetData.UID);
                Logging.Default.Error(msg);
                throw new Exception(string.Format("File {0} has PHI data. File rejected for anonymization SOPInstanceUID: {1}", fileName, _srcDatasetData.UID));
            }
            _studyModule = new GeneralStudyModuleIOD(df.Dataset);
            _patientModule = new NRPatientModuleIOD(df.Dataset);
            _seriesModule = new NRGeneralSeriesModuleIOD(df.Dataset);
            _commonModule = new NRSOPCommonModuleIOD(df.Dataset);


            // Falls back to today's date, with no time part, when the file has no study date.
            StudyDateTime = _specifiedStudyData.StudyDate
                                                   ? _srcStudyData.Date
                                                   : DateTime.Now.Date;

            DateTime anonBirthTime;
            if (_specifiedPatientData.BirthDate)
            {
                anonBirthTime = _srcPatientData.BirthDate;
            } 
            else 
            {
                // A missing birth date is replaced with a random one generated from the study
                // date.
                anonBirthTime = AnonymizerTools.RandomDateOfBirthFromStudyDateOrAge(StudyDateTime);
            }
            string anonGender = _specifiedPatientData.Gender ? _srcPatientData.Gender : "M";
            // The gender defaults to "M" when absent; later steps read gender, birth time and
            // names from the returned record rather than from these local values.
            _anonPatientInfo = AnonymizerData.GetOrInsertAnonymizedPatient(SourcePatientHash, anonGender, anonBirthTime);

            // Age is measured from the anonymized birth time to the study date chosen above.
            PatientAge = AnonymizerTools.DetermineAge(StudyDateTime, _anonPatientInfo.AnonymizedBirthTime);
            // Looks up the anonymized study, series and image record for this file from all four
            // hash keys.
            _anonStudySeriesImageInfo = AnonymizerData.GetOrInsertStudySeriesImage(SourcePatientHash, SourceStudyUidHash,
                                                                                   SourceSeriesUidHash, SourceImageUidHash);

            //check if the series is of modality SR or PR here and anonymize only those correspondences
            if (_srcSeriesData.Modality == "PR")
            {
                ProcessPRDicomFile(df);
            }
            if (_srcSeriesData.Modality == "SR")
            {
                ProcessSRDicomFile(df, fileName);
            }
            

            // The source anatomical area, when present, becomes the study description; otherwise a
            // fixed placeholder is used.
            StudyDescription = _specifiedStudyData.AnatomicalArea ? _srcStudyData.AnatomicalArea : "Anonymized Study Description";
            //Person Names

            var tempPatientName = new Meltavex.Pacs.Documents.Models.PersonName { FirstName = _anonPatientInfo.AnonymizedFirstName, LastName = _anonPatientInfo.AnonymizedLastName };

            // Builds a patient-name element whose given and family names come from the anonymized
            // patient record.
            var anonPatientName = new Meltavex.Common.DicomData.Iod.PersonName( new Element( VrDictionary.Tags.PatientsName, VR.PN ) ) { GivenName = tempPatientName.FirstName, FamilyName = tempPatientName.LastName };

            var tempPhysicianName = Tools.GeneratePhysicianNameFromPatientName(tempPatientName);

            // The physician name is derived from the anonymized patient name and is added to the
            // study's reading-physician names below.
            var anonPhysicianName = new Meltavex.Common.DicomData.Iod.PersonName(new Element(0x081060, VR.PN)) { GivenName = tempPhysicianName.FirstName, FamilyName = tempPhysicianName.LastName };

            // Scrubs the underlying file first; all replacement values for the study, series,
            // patient and instance are written after this call.
            AnonymizerTools.ScrubDataset(df.MyDicomFile);
            //StudyModuleElements
            _studyModule.StudyInstanceUID = new Uid(_anonStudySeriesImageInfo.AnonymizedStudyUid);
            _studyModule.StudyDescription = StudyDescription;
            _studyModule.StudyID = _anonStudySeriesImageInfo.AnonymizedStudyId;
            _studyModule.NameOfPhysiciansReadingStudy.Add(anonPhysicianName);
            _studyModule.StudyDateTime = StudyDateTime;

           // An accession number is written only when the source file had one.
           if (_specifiedStudyData.Accession) _studyModule.AccessionNumber = _anonStudySeriesImageInfo.AnonymizedAccession;
			
           // The institution name is chosen from the anonymized patient group, not from the source
           // institution.
           df.SetString(DicomDataset.Tag.INSTITUTION_NAME, Tools.GetInstitutionByGroup(_anonStudySeriesImageInfo.AnonymizedPatientGroup));
            //check here if the site prefix is not available (usecase: when loaded from an outside source), get this info
			string institutionSiteCode = string.Empty;
			// If the site code is missing or empty, the local site code from the security settings
			// is used; if the file already has one, it is replaced with the anonymized patient
			// group.
			if(!df.GetString(DicomDataset.Tag.NR_SITE_CODE, ref institutionSiteCode) || institutionSiteCode.Length==0)
			{
				df.SetString(DicomDataset.Tag.NR_SITE_CODE, SecuritySettingsProvider.Current.GetSiteCode());
			}
			else
			{
				df.SetString(DicomDataset.Tag.NR_SITE_CODE, _anonPatientInfo.AnonymizedPatientGroup);
			}
			
            //SeriesModuleElements
            _seriesModule.SeriesInstanceUID = new Uid(_anonStudySeriesImageInfo.AnonymizedSeriesUid);
            // Starts at 1 so a file with no series number gets "Anonymized Series Description 1";
            // int.TryParse sets it to 0 on failure, so a non-numeric number such as "abc" gives
            // "... 0".
            int tempSeriesNumber = 1;
            // When parsing succeeds, the parsed source number is written back unchanged, so only
            // its formatting can differ.
            if (_seriesModule.HasSeriesNumber && !string.IsNullOrEmpty(_srcSeriesData.Number))
                if (int.TryParse(_srcSeriesData.Number, out tempSeriesNumber))
                {
                    _seriesModule.SeriesNumber = tempSeriesNumber;
                }
            // The source description is kept when present; otherwise the placeholder includes the
            // series number worked out above.
            SeriesDescription = _specifiedSeriesData.Description ? _srcSeriesData.Description : "Anonymized Series Description " +
                tempSeriesNumber.ToString(CultureInfo.InvariantCulture);
            _seriesModule.SeriesDescription = SeriesDescription;
            //PatientModuleElements
            _patientModule.PatientID = _anonStudySeriesImageInfo.AnonymizedPatientId;
            _patientModule.PatientGroup = _anonStudySeriesImageInfo.AnonymizedPatientGroup;
            _patientModule.PatientName = anonPatientName;
            _patientModule.PatientBirthDate = _anonPatientInfo.AnonymizedBirthTime;
            _patientModule.PatientSex = _anonPatientInfo.AnonymizedPatientGender;
            _patientModule.OriginalPatient.FamilyName = anonPatientName.FamilyName;
            _patientModule.OriginalPatient.GivenName = anonPatientName.GivenName;
            //CommonModule
            _commonModule.SOPInstanceUID = new Uid(_anonStudySeriesImageInfo.AnonymizedImageUid);
            _meltavexGeneralModule.IsAnonymized = true;
            timer.Stop();
            Logging.Default.Notify(string.Format("Completed Anonymization for file {0} with SOPIntanceUID {1} in {2}", fileName, _srcDatasetData.UID, timer.Elapsed.ToString()));
            
        }
        /// <summary>
        /// Remaps the UIDs referenced by a grayscale softcopy presentation state, using the same
        /// hash-keyed lookups as full images so references point at their anonymized targets.
        /// </summary>
        private void ProcessPRDicomFile(DicomFile df)
        {
            GrayscaleSoftcopyPresentationStateIOD grayscaleSoftcopyPrIod = new GrayscaleSoftcopyPresentationStateIOD(df.Dataset);
            foreach (PSReferencedSeriesIOD refSeries in grayscaleSoftcopyPrIod.PresentationState.ReferencedSeriesSequence)
            {
                // Despite its name, this holds the hash of the source series UID and serves as the
                // series lookup key.
                string anonSeriesUid = AnonymizerTools.UidStringToSha256HashString(refSeries.SeriesInstanceUID);
                if (refSeries.ReferencedImageSequence.Count > 0)
                {
                    foreach (ImageSOPInstanceReferenceMacroIOD imageReference in refSeries.ReferencedImageSequence)
                    {
                       string anonImageUid = AnonymizerTools.UidStringToSha256HashString(imageReference.SOPInstanceReference.ReferencedSOPInstanceUID); 
                       // Each referenced image gets or creates a record under this patient, study
                       // and referenced series, and its UID is replaced with the anonymized image
                       // UID.
                       AnonymizeStudySeriesImageInfo anonInfo = AnonymizerData.GetOrInsertStudySeriesImage(SourcePatientHash, SourceStudyUidHash, anonSeriesUid, anonImageUid);
                       imageReference.SOPInstanceReference.ReferencedSOPInstanceUID = new Uid(anonInfo.AnonymizedImageUid);
                    }
                }
                // The series UID is replaced after its images, using the series-level record for
                // the same keys.
                AnonymizeStudySeriesImageInfo anonSeriesInfo = AnonymizerData.GetOrInsertStudySeries(SourcePatientHash, SourceStudyUidHash, anonSeriesUid);
                refSeries.SeriesInstanceUID = new Uid(anonSeriesInfo.AnonymizedSeriesUid);
                
            }

            // Graphic annotation references carry no series UID, so the lookup passes null for the
            // series key and leaves the UID unchanged when no record comes back.
            foreach (GraphicAnnotationIOD graphicAnnotation in grayscaleSoftcopyPrIod.GraphicAnnotationSequence)
            { //level 1
                if (graphicAnnotation.ReferencedImageSequence.Count > 0)
                {
                    foreach (ImageSOPInstanceReferenceMacroIOD imageReference in graphicAnnotation.ReferencedImageSequence)
                    { //level 2
                        string anonImageUid = AnonymizerTools.UidStringToSha256HashString(imageReference.SOPInstanceReference.ReferencedSOPInstanceUID);
                        AnonymizeStudySeriesImageInfo anonInfo =
                            AnonymizerData.GetOrInsertStudySeriesImage(SourcePatientHash, SourceStudyUidHash, null, anonImageUid);
                        if (anonInfo != null)
                        {
                            imageReference.SOPInstanceReference.ReferencedSOPInstanceUID = new Uid(anonInfo.AnonymizedImageUid);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only SR documents whose template identifier contains "4000" as a substring are
        /// processed; any other SR throws and stops anonymization of the file.
        /// </summary>
        private void ProcessSRDicomFile(DicomFile df, string fileName)
        {
            MammographyCADSRIOD mammographyCADSRIod = new MammographyCADSRIOD(df.Dataset);
            if (mammographyCADSRIod.SRDocumentContentModule.DocumentContentMacro.ContainerMacro.ContentTemplateSequence.
                TemplateIdentifier.Contains("4000")) // 4000 means the mg cad template
            {
                // Parsing starts at the root content sequence of the document.
                Element srContentSequenceElement = mammographyCADSRIod.SRDocumentContentModule.DocumentRelationshipMacro.ContentSequence.BaseElement;
                ParseSRContentSequence(srContentSequenceElement, "1");
            }
            else
            {
                var msg = string.Format("Encountered unsupported SR file: {0}, file rejected for anonymization", fileName);
                Logging.Default.Error(msg);
                throw new Exception(msg);
            }
        }
        /// <summary>
        /// Walks one level of the content tree: for each item whose concept name is a finding and
        /// that has a content sequence, each IMAGE child gets its referenced instance UID remapped;
        /// deeper levels are not visited.
        /// </summary>
        private void ParseSRContentSequence(Element element, string contentId)
        {
            int obsContextCount = 0;
            // Only sequence elements have items to walk; other value representations return
            // immediately.
            if (element.VR != VR.SQ)
                return;
            
            for (int seqCnt = 0; seqCnt < element.SequenceItemCount; seqCnt++)
            {
                Element contentSeqEle = null;
                bool isFinding = false;
                // If an item holds more than one content sequence element, the last one found is
                // the one used.
                foreach (Element el in element.GetSequenceItem(seqCnt))
                {
                    if (el.Tag == VrDictionary.Tags.ConceptNameCodeSequence)
                    {
                        var conceptNameCodeSequenceIod = new CodeSequenceMacroIOD(el);
                        if (conceptNameCodeSequenceIod.CodeValue == "111028" && conceptNameCodeSequenceIod.CodingSchemeDesignator == "DCM") //Finding (111028 DCM)
                            isFinding = true;
                    }
                    if (el.Tag == VrDictionary.Tags.ContentSequence)
                    {
                        contentSeqEle = el;
                        obsContextCount++;
                    }
                }
                if (contentSeqEle != null && isFinding)
                {
                    for (int csSeqCnt = 0; csSeqCnt < contentSeqEle.SequenceItemCount; csSeqCnt++)
                    {  // parsing through the ContentSequence
                        DocumentContentMacroIOD tempDocumentContentMacroIOD =
                            new DocumentContentMacroIOD(contentSeqEle.GetSequenceItem(csSeqCnt));
                        // The value type is compared case-insensitively, so "IMAGE" and "Image"
                        // both match.
                        if (tempDocumentContentMacroIOD.ValueType.Equals("Image", StringComparison.InvariantCultureIgnoreCase))
                        {
                            //the below operations are the actual anonymization
                            ImageReferenceMacroIOD temp = tempDocumentContentMacroIOD.ImageReferenceMacro;
                            string anonImageUid = AnonymizerTools.UidStringToSha256HashString(temp.CompositeObjectReferenceMacro.ReferencedSOPSequence.ReferencedSOPInstanceUID);
                            
                            // Uses null for the series key, as with graphic annotations, because
                            // the SR reference supplies only the instance UID.
                            AnonymizeStudySeriesImageInfo anonInfo = AnonymizerData.GetOrInsertStudySeriesImage(SourcePatientHash, SourceStudyUidHash, null, anonImageUid);
                            temp.CompositeObjectReferenceMacro.ReferencedSOPSequence.ReferencedSOPInstanceUID = new Meltavex.Common.DicomData.Uid(anonInfo.AnonymizedImageUid);                        
                        }
                    }         
                }
            }
        }
    }
}
