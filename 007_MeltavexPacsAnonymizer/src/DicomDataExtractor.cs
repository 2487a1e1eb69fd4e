/*
 * Reads values from a DICOM dataset into four mutable holders (patient, study, series and single
 * instance), writing each value straight into the caller's holder through ref arguments. Each
 * Extract method also returns a parallel object of bool flags, one per value, so callers can tell
 * a value that was read from one left at its starting default. DicomDataValidator takes a holder
 * and its flags and throws when the UID, or the patient ID, was not read. The only state kept
 * between calls is the facility element tag given to the constructor, used by ExtractStudyData.
 */
using System;
using System.Collections.Generic;
using Meltavex.Libraries.Dicom;
using Meltavex.PACS.Services;

namespace Meltavex.Pacs.Anonymizer
{
    class DicomDataExtractor
    {
        /// <summary>
        /// Tag number of the element holding the facility; it must have a value before
        /// ExtractStudyData runs, because calling .Value on a null uint? throws
        /// InvalidOperationException.
        /// </summary>
        private uint? FacilityElement { get; set; }

        public DicomDataExtractor(uint? facilityElement)
        {
            FacilityElement = facilityElement;
        }

        public PatientDataSpecified ExtractPatientData(DicomDataset dicom, DicomPatientData patient)
        {
            // Group only records whether the element is present; no group text is copied into
            // patient.Group. The birth date flag is false for any year before 1800 even when the
            // date was read, so such a date counts as not given.
            return new PatientDataSpecified
            {
                Group = dicom.Exists(DicomDataset.Tag.NR_PATIENT_GROUP),
                ID = dicom.GetString(DicomDataset.Tag.PATIENT_ID, ref patient.ID),
                Name = GetName(dicom, DicomDataset.Tag.PATIENT_NAME, ref patient.FirstName, ref patient.LastName),
                BirthDate = dicom.GetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, ref patient.BirthDate) && !(patient.BirthDate.Year < 1800),
                Gender = dicom.GetString(DicomDataset.Tag.PATIENT_GENDER, ref patient.Gender)
            };
        }

        public StudyDataSpecified ExtractStudyData(DicomDataset dicom, DicomStudyData study, Dictionary<int, uint> extraElements)
        {
            var defined = new StudyDataSpecified();

            defined.UID = dicom.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID, ref study.UID);
            // Study date and study time are both read into the same study.Date field, and
            // StudyDate is true when either call returned true.
            var studyDate = dicom.GetDate(DicomDataset.Tag.STUDY_DATE, ref study.Date);
            var studyTime = dicom.GetDate(DicomDataset.Tag.STUDY_TIME, ref study.Date);
            defined.StudyDate = studyDate || studyTime;
            defined.Modality = dicom.GetString(DicomDataset.Tag.MODALITY, ref study.Modality);
            defined.PhysicianName = GetName(dicom, DicomDataset.Tag.REFERRING_PHYSICIAN, ref study.PhysicianFirstName, ref study.PhysicianLastName);
            defined.RadiologistName = GetName(dicom, DicomDataset.Tag.PHYSICIAN_READING_STUDY, ref study.RadiologistFirstName, ref study.RadiologistLastName);
            defined.TechName = GetName(dicom, DicomDataset.Tag.TECHNICIAN, ref study.TechFirstName, ref study.TechLastName);
            defined.Accession = dicom.GetString(DicomDataset.Tag.ACCESSION_NUMBER, ref study.Accession);
            defined.StudyID = dicom.GetString(DicomDataset.Tag.STUDY_ID, ref study.StudyID);
            defined.Institution = dicom.GetString(DicomDataset.Tag.INSTITUTION_NAME, ref study.Institution) && !String.IsNullOrEmpty(study.Institution);
            // The uint tag is cast through int to the enum, so any tag number supplied at
            // construction is accepted as is.
            defined.Facility = dicom.Exists((DicomDataset.Tag)(int)FacilityElement.Value);
            defined.SiteCode = dicom.Exists(DicomDataset.Tag.NR_SITE_CODE);
            defined.AnatomicalArea = dicom.GetString(DicomDataset.Tag.STUDY_DESCRIPTION, ref study.AnatomicalArea);
            defined.IsTeachingFile = dicom.GetBool(DicomDataset.Tag.NR_TEACHING_FILE_FLAG, ref study.IsTeachingFile);

            // The priority text is read into a local, not the study, and only its first letter
            // decides study.Priority.
            var priorityDescription = "";
            defined.Priority = dicom.GetString(DicomDataset.Tag.REQUESTED_PROCEDURE_PRIORITY, ref priorityDescription);
            // Checking for an empty string here keeps DetermineStudyPriority from indexing [0] on
            // an empty value.
            if(defined.Priority && !string.IsNullOrEmpty(priorityDescription))
            {
                DetermineStudyPriority(study, priorityDescription);
            }

            dicom.GetString(DicomDataset.Tag.NR_ORIGINAL_STUDY_UID, ref study.OriginalUID);

            // Extra Elements (per tag only, we do not save values)
            for(var i = 1; i <= 3; i++)
            {
                // Only keys 1 to 3 are looked at; a missing key yields an empty string and a false
                // flag. The flag is true only when the element exists and its text is not empty.
                study.ExtraElements[i] = extraElements.ContainsKey(i) ? dicom.GetString((DicomDataset.Tag)(int)extraElements[i]) : "";
                defined.ExtraElements[i] = extraElements.ContainsKey(i) ? dicom.Exists((DicomDataset.Tag)(int)extraElements[i]) && !String.IsNullOrEmpty(study.ExtraElements[i]) : false;
            }

            return defined;
        }

        public SeriesDataSpecified ExtractSeriesData(DicomDataset dicom, DicomSeriesData series)
        {
            var defined = new SeriesDataSpecified
            {
                UID = dicom.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref series.UID),
                Modality = dicom.GetString(DicomDataset.Tag.MODALITY, ref series.Modality),
                SeriesID = dicom.GetString(DicomDataset.Tag.SERIES_NUMBER, ref series.Number)
            };
            defined.Description = dicom.GetString(DicomDataset.Tag.SERIES_DESCRIPTION, ref series.Description) && !String.IsNullOrEmpty(series.Description);
            defined.Manufacturer = dicom.GetString(DicomDataset.Tag.MANUFACTURER, ref series.Manufacturer);
            defined.EchoNumber = dicom.GetInteger(DicomDataset.Tag.ECHO_NUMBERS, ref series.EchoNumber);

            defined.OriginalUID = dicom.GetString(DicomDataset.Tag.NR_ORIGINAL_SERIES_UID, ref series.OriginalUID);

            // The dataset's own Type value is cast to DatasetType, so Type is always flagged true
            // with no read to check.
            series.Type = (DatasetType)dicom.Type;
            defined.Type = true;

            return defined;
        }

        public DatasetDataSpecified ExtractDatasetData(DicomDataset dicom, DicomDatasetData dataset)
        {
            var defined = new DatasetDataSpecified();

            defined.UID = dicom.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref dataset.UID);
            defined.Number = dicom.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref dataset.Number);
            defined.FileVersion = dicom.GetInteger(DicomDataset.Tag.NR_FILE_VERSION, ref dataset.Version);
            defined.FrameCount = dicom.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref dataset.Frames);
            defined.OriginalUID = dicom.GetString(DicomDataset.Tag.NR_ORIGINAL_SOP_INSTANCE_UID, ref dataset.OriginalUID);

            // Reading into a local first lets OriginalNumber become null, rather than 0, when the
            // element is not read.
            int tmp = 0;
            defined.OriginalNumber = dicom.GetInteger(DicomDataset.Tag.NR_ORIGINAL_IMAGE_NUMBER, ref tmp);
            dataset.OriginalNumber = defined.OriginalNumber ? (int?)tmp : null;

            defined.HasVoiceAnnotation = dicom.Exists(DicomDataset.Tag.NR_AUDIO_ANNOTATION);
            dataset.HasVoiceAnnotation = defined.HasVoiceAnnotation;
            defined.IsKeyImage = dicom.GetBool(DicomDataset.Tag.NR_KEY_IMAGE_FLAG, ref dataset.IsKeyImage);

            defined.AeTitle = dicom.GetString(DicomDataset.Tag.SOURCE_APPLICATION_ENTITY_TITLE, ref dataset.AETitle);
            // Trim runs only when the title was read, so a title that was never read is not
            // trimmed.
            if (defined.AeTitle)
            {
                dataset.AETitle = dataset.AETitle.Trim();
            }

            return defined;
        }

        /// <summary>
        /// Returns false without touching the ref arguments when the tag is absent. Otherwise
        /// element 0 of the name array becomes the first name and element 1 the last name.
        /// </summary>
        private bool GetName(DicomDataset dicom, DicomDataset.Tag tag, ref string firstName, ref string lastName)
        {

          if (!dicom.Exists(tag))
          {
            return false;
          }

            string[] data = dicom.GetName(tag);
            firstName = data[0];
            lastName = data[1];
            return true;

        }

        /// <summary>
        /// Starts from Routine and then matches only the upper-cased first letter. For example
        /// "high" gives 'H' and High, while "ROUTINE" or "urgent" match nothing and stay Routine.
        /// The caller must pass non-empty text.
        /// </summary>
        private static void DetermineStudyPriority(DicomStudyData study, string priorityDescription)
        {
            study.Priority = StudyPriority.Routine;
            priorityDescription = priorityDescription.ToUpper();
            if (priorityDescription[0] == 'S') study.Priority = StudyPriority.Stat;
            else if (priorityDescription[0] == 'H') study.Priority = StudyPriority.High;
            else if (priorityDescription[0] == 'M') study.Priority = StudyPriority.Medium;
            else if (priorityDescription[0] == 'L') study.Priority = StudyPriority.Low;
        }
    }

    #region Data structures related to the dicom data extractor

    /// <summary>
    /// Flag objects: each bool records whether the same-named value of the matching holder below
    /// was read from the dataset.
    /// </summary>
    class PatientDataSpecified
    {
        public bool Group;
        public bool ID;
        public bool Name;
        public bool Gender;
        public bool BirthDate;
    }

    class StudyDataSpecified
    {
        public bool UID;
        public bool Modality;
        public bool Institution;
        public bool Facility;
        public bool SiteCode;
        public bool StudyID;
        public bool Accession;
        public bool StudyDate;
        public bool AnatomicalArea;
        public bool IsTeachingFile;
        public bool PhysicianName;
        public bool RadiologistName;
        public bool TechName;
        public bool Priority;
        public Dictionary<int, bool> ExtraElements = new Dictionary<int, bool>();
    }

    class SeriesDataSpecified
    {
        public bool UID;
        public bool Modality;
        public bool Manufacturer;
        public bool SeriesID;
        public bool Description;
        public bool Type;
        public bool EchoNumber;
        public bool OriginalUID;
    }

    class DatasetDataSpecified
    {
        public bool UID;
        public bool Number;
        public bool FileVersion;
        public bool FrameCount;
        public bool OriginalUID;
        public bool OriginalNumber;
        public bool HasVoiceAnnotation;
        public bool AeTitle;
        public bool IsKeyImage;
    }


    /// <summary>
    /// Value holders filled through ref by DicomDataExtractor; most strings start empty, so a value
    /// that was not read stays "" rather than null.
    /// </summary>
    class DicomPatientData
    {
        public string Group = "";
        public string ID = "";
        public string LastName = "";
        public string FirstName = "";
        public string OriginalLastName = "";
        public string OriginalFirstName = "";
        public string Gender = "";
        public DateTime BirthDate = DateTime.MinValue;
    }

    class DicomStudyData
    {
        public string UID = "";
        public string OriginalUID;
        public string Modality = "";
        public string Institution = "";
        public string FacilityName = "";
        public string SiteCode = "";
        public string StudyID = "";
        public string Accession = "";
        public DateTime Date;
        public string AnatomicalArea = "";
        public int RadiologistID;
        public string RadiologistFirstName = "";
        public string RadiologistLastName = "";
        public int PhysicianID;
        public string PhysicianFirstName = "";
        public string PhysicianLastName = "";
        public int TechID;
        public string TechFirstName = "";
        public string TechLastName = "";
        public bool IsTeachingFile;
        public StudyPriority Priority;
        public bool IsStudyOfInterest;

        public Dictionary<int, string> ExtraElements = new Dictionary<int, string>();

    }

    class DicomSeriesData
    {
        public string UID = "";
        public string OriginalUID;
        public string Number = "";
        public string Description = "";
        public string Modality = "";
        public string Manufacturer = "";
        public DatasetType Type;
        public int EchoNumber = 0;
    }

    class DicomDatasetData
    {
        public string UID = "";
        public string OriginalUID;
        public int Number = 0;
        /// <summary>
        /// Version and Frames start at 1, not 0.
        /// </summary>
        public int Version = 1;
        public int Frames = 1;
        public int? OriginalNumber;
        public bool HasVoiceAnnotation;
        public bool IsKeyImage;
        public string AETitle;
    }

    #endregion
}
