/*
 * Builds new DICOM presentation state files for an anonymized study. SetParameters stores the
 * replacement patient, study and physician details in public fields. Each later CreateDicomFile
 * call copies those values into a fresh file's meta data and its patient, equipment, study, series
 * and SOP common modules. Every file that is built is kept in PresentationStates, which the
 * interface exposes so the caller can store them. The fields must be set before a file is created,
 * because a file takes their values only at that moment.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;

namespace Meltavex.Pacs.Anonymizer
{
    public class AnnotationFileCreator : IAnnotationFileCreator
    {
        #region Constructor, Variable and Properties
        public string AnonymizedPatientID = string.Empty;
        public string AnonymizedStudyUID = string.Empty;
        public PersonName PatientName;
        /// <summary>
        /// Both dates hold the moment this object was created until SetParameters or the caller
        /// replaces them.
        /// </summary>
        public DateTime OriginalBirthDate = DateTime.Now;
        public DateTime StudyDate = DateTime.Now;
        public string StudyDescription = "";
        public string StudyID = "";
        public string PatientGroup = "";
        /// <summary>
        /// Grows by one file with each successful CreateDicomFile call; a call that throws adds
        /// nothing.
        /// </summary>
        public List<DicomFile> PresentationStates = new List<DicomFile>(); //Newly created for this Anonymization
        public PersonName PhysicianPN;
        public bool IsTeachingFile = false;

        List<DicomFile> IAnnotationFileCreator.PresentationStates
        {
            get { return PresentationStates; }
        }
        #endregion

        public DicomFile CreateDicomFile(AbstractSyntax sopClass)
        {
            var df = new DicomFile();
            var metaDataIod = df.MetaData;
            metaDataIod.ImplementationClassUid = new Uid(Meltavex.Common.DicomData.Dicom.ImplementationUID);
            metaDataIod.ImplementationVersionName = Meltavex.Common.DicomData.Dicom.ImplementationVersionName;
            metaDataIod.MediaStorageSopClassUid = sopClass;
            metaDataIod.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;

            var patInfo = new NRPatientModuleIOD(df.DataSet);
            patInfo.PatientID = AnonymizedPatientID;
            // With no patient name set, the new file's patient name parts are not written here.
            if (PatientName != null)
            {
                patInfo.PatientName.GivenName = PatientName.GivenName;
                patInfo.PatientName.FamilyName = PatientName.FamilyName;
            }
            // The stored birth date goes through AnonymizerTools.AnonymizeBirthDate rather than
            // being written as it is.
            patInfo.PatientBirthDateTime = AnonymizerTools.AnonymizeBirthDate(OriginalBirthDate);
            patInfo.PatientGroup = PatientGroup;
            var generalEquipModuleIOD = new GeneralEquipmentModuleIOD(df.DataSet);
            generalEquipModuleIOD.Manufacturer = "";

            var generalStudyModuleIOD = new NRGeneralStudyModuleIOD(df.DataSet);
            generalStudyModuleIOD.StudyInstanceUID = new Uid(AnonymizedStudyUID);
            generalStudyModuleIOD.StudyDateTime = StudyDate;
            // The referring physician's name is written blank, while a set physician goes only
            // into the reading physicians.
            generalStudyModuleIOD.ReferringPhysiciansName.GivenName = "";
            generalStudyModuleIOD.ReferringPhysiciansName.FamilyName = "";
            if(PhysicianPN != null)
            {
                generalStudyModuleIOD.NameOfPhysiciansReadingStudy.Add(PhysicianPN);
            }
            generalStudyModuleIOD.StudyID = StudyID;
            generalStudyModuleIOD.StudyDescription = StudyDescription;

            var generalSeriesModuleIOD = new GeneralSeriesModuleIOD(df.DataSet);
            // Each call generates a new series UID, so each file forms its own series with a
            // single instance, which matches the instance number 1.
            generalSeriesModuleIOD.SeriesInstanceUID = Meltavex.Common.DicomData.DicomData.GenerateUid();
            // Only the two presentation state SOP classes get a modality; any other class throws
            // here, before the file reaches PresentationStates.
            if (sopClass == WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage || sopClass == WellKnownASNs.ColorSoftcopyPresentationStateStorage)
            {
                generalSeriesModuleIOD.Modality = "PR";
            }
            else
            {
                throw new NotImplementedException("Dicom dataset cannot be created for specified SOP class.");
            }
            // The instance UID is the series UID with ".1" appended, so series 1.2.3 gives
            // instance 1.2.3.1.
            var sopInstanceUid = new Uid(string.Format("{0}.1", generalSeriesModuleIOD.SeriesInstanceUID.AsString));

            var nrSOPCommonIod = new NRSOPCommonModuleIOD(df.DataSet);
            nrSOPCommonIod.SOPClassUID = sopClass;
            nrSOPCommonIod.InstanceNumber = 1;
            nrSOPCommonIod.InstanceCreationDateTime = DateTime.Now;
            nrSOPCommonIod.SOPInstanceUID = sopInstanceUid;
            nrSOPCommonIod.TeachingFileFlag = IsTeachingFile;

            // The file meta data carries the same instance UID as the SOP common module, so the
            // two agree.
            metaDataIod.MediaStorageSopInstanceUid = sopInstanceUid;

            PresentationStates.Add(df);
            return df;
        }

        /// <summary>
        /// Overwrites every field at once; a null patient or physician name is kept and skipped
        /// when a file is created.
        /// </summary>
        public void SetParameters(string patientId, string studyUID, PersonName patientName, DateTime originalBirthDate, DateTime studyDate, string studyDescription, string studyID, string patientGroup, PersonName physician, bool isTeachingFile)
        {
            AnonymizedPatientID = patientId;
            AnonymizedStudyUID = studyUID;
            PatientName = patientName;
            OriginalBirthDate = originalBirthDate;
            StudyDate = studyDate;
            StudyDescription = studyDescription;
            StudyID = studyID;
            PatientGroup = patientGroup;
            PhysicianPN = physician;
            IsTeachingFile = isTeachingFile;
        }
    }
}
