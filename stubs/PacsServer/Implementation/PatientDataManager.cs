using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;

// Stand-in for the PACS server's patient data manager (a class of the server program, which is not
// in this source), with only the members the server-side anonymizer (007) calls. The server keeps
// its studies in its own database; here stored files are kept in one folder (StoreFolder) and read
// back by their DICOM tags, with the files of its subfolders (the PacsServer stand-in's archive).
namespace Meltavex.PACS.Services.Implementation
{
    public class PatientDataManager
    {
        private static readonly object _storeLock = new object();

        /// <summary>
        /// Folder of the stored files; a setting, by default below the temporary folder.
        /// </summary>
        public static string StoreFolder = Path.Combine(Path.GetTempPath(), "MeltavexPacsStore");

        /// <summary>
        /// Stores a copy of the file under its SOP instance UID. An instance already stored is kept
        /// unless replaceExisting is set.
        /// </summary>
        public void StoreFilename(string fileName, bool replaceExisting)
        {
            string instanceUid;
            using (var file = Open(fileName))
                instanceUid = file.GetString(DicomDataset.Tag.SOP_INSTANCE_UID);
            if (string.IsNullOrEmpty(instanceUid))
                throw new ArgumentException("The file has no SOP instance UID: " + fileName);

            lock (_storeLock)
            {
                Directory.CreateDirectory(StoreFolder);
                string target = PathOf(instanceUid);
                if (replaceExisting || !File.Exists(target))
                    File.Copy(fileName, target, true);
            }
        }

        public StudyInfo ReadStudy(string studyUid)
        {
            var first = Stored().FirstOrDefault(f => f.StudyUID == studyUid);
            if (first == null)
                return null;
            return new StudyInfo
            {
                StudyUID = first.StudyUID,
                PatientID = first.PatientID,
                PatientGroup = first.PatientGroup,
                StudyDate = first.StudyDate,
                Accession = first.Accession
            };
        }

        public List<SeriesStudyInfo> ReadSeriesForStudy(string studyUid)
        {
            return Stored().Where(f => f.StudyUID == studyUid)
                           .GroupBy(f => f.SeriesUID)
                           .Select(g => new SeriesStudyInfo
                           {
                               SeriesUID = g.Key,
                               StudyUID = studyUid,
                               Modality = g.First().Modality,
                               Description = g.First().SeriesDescription,
                               NumImages = g.Count()
                           }).ToList();
        }

        public List<DatasetsSeriesInfo> ReadDatasets(string seriesUid)
        {
            return Stored().Where(f => f.SeriesUID == seriesUid)
                           .OrderBy(f => f.InstanceNumber)
                           .Select(f => new DatasetsSeriesInfo
                           {
                               InstanceUID = f.InstanceUID,
                               InstanceNumber = f.InstanceNumber,
                               SeriesUID = f.SeriesUID,
                               StudyUID = f.StudyUID
                           }).ToList();
        }

        public PatientInfo ReadPatient(PatientIdentifier patient)
        {
            var first = Stored().FirstOrDefault(f => f.PatientID == patient.PatientID && f.PatientGroup == patient.PatientGroup);
            if (first == null)
                return null;
            return new PatientInfo
            {
                PatientID = first.PatientID,
                PatientGroup = first.PatientGroup,
                LastName = first.LastName,
                FirstName = first.FirstName,
                BirthTime = first.BirthTime,
                Gender = first.Gender
            };
        }

        /// <summary>
        /// The stored file of the instance, else where it is stored (StoreFolder/INSTANCEUID.dcm).
        /// </summary>
        internal static string PathOf(string instanceUid)
        {
            return Stored().Where(f => f.InstanceUID == instanceUid).Select(f => f.Path).FirstOrDefault() ?? Path.Combine(StoreFolder, instanceUid + ".dcm");
        }

        private static Meltavex.Libraries.Dicom.DicomFile Open(string fileName)
        {
            return new Meltavex.Libraries.Dicom.DicomFile(fileName, RequiredTags.None, true);
        }

        private class StoredFile
        {
            public string Path, PatientID, PatientGroup, LastName, FirstName, Gender, StudyUID, Accession, SeriesUID, Modality, SeriesDescription, InstanceUID;
            public DateTime StudyDate;
            public DateTime? BirthTime;
            public int InstanceNumber;
        }

        private static List<StoredFile> Stored()
        {
            var files = new List<StoredFile>();
            if (!Directory.Exists(StoreFolder))
                return files;
            foreach (string path in Directory.GetFiles(StoreFolder, "*.dcm", SearchOption.AllDirectories))
            {
                using (var df = Open(path))
                {
                    var stored = new StoredFile
                    {
                        Path = path,
                        PatientID = df.GetString(DicomDataset.Tag.PATIENT_ID),
                        PatientGroup = df.GetString(DicomDataset.Tag.NR_PATIENT_GROUP),
                        Gender = df.GetString(DicomDataset.Tag.PATIENT_GENDER),
                        StudyUID = df.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID),
                        Accession = df.GetString(DicomDataset.Tag.ACCESSION_NUMBER),
                        SeriesUID = df.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID),
                        Modality = df.GetString(DicomDataset.Tag.MODALITY),
                        SeriesDescription = df.GetString(DicomDataset.Tag.SERIES_DESCRIPTION),
                        InstanceUID = df.GetString(DicomDataset.Tag.SOP_INSTANCE_UID)
                    };
                    df.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref stored.InstanceNumber);
                    df.GetDate(DicomDataset.Tag.STUDY_DATE, ref stored.StudyDate);
                    DateTime birth = DateTime.MinValue;
                    if (df.GetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, ref birth))
                        stored.BirthTime = birth;
                    if (df.Exists(DicomDataset.Tag.PATIENT_NAME))
                    {
                        string[] name = df.GetName(DicomDataset.Tag.PATIENT_NAME);
                        stored.FirstName = name.Length > 0 ? name[0] : null;
                        stored.LastName = name.Length > 1 ? name[1] : null;
                    }
                    files.Add(stored);
                }
            }
            return files;
        }
    }
}
