// Stand-in for the PACS server's teaching file service (TeachingFileDataService), whose presence
// makes the server a teaching-file server for the viewer: the maps from a study (the source) to its
// teaching file (the target), kept by the server's TeachingFileDataManager (stubs/PacsServer/
// Implementation), which the server-side anonymizer writes too; the anonymized patient is read from
// the archive folder. A map without a target study is work in progress. Other members are refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.Anonymizer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.Implementation;

namespace Meltavex.Stubs.PacsServer
{
    public class TeachingFileDataService : MarshalByRefObject, ITeachingFileMapData
    {
        private readonly FolderArchive _archive;
        private readonly TeachingFileDataManager _maps = new TeachingFileDataManager();

        public TeachingFileDataService(FolderArchive archive)
        {
            _archive = archive;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The report kept with the teaching file of the target study ("" without one).
        /// </summary>
        public string GetReportHTML(string targetStudyUid)
        {
            return _maps.Find(map => map.TargetStudyUID == targetStudyUid).Select(map => map.Report).FirstOrDefault() ?? "";
        }

        public TeachingFileMapInfo GetTeachingFileMapInfoByTargetStudyUid(string targetStudyUid)
        {
            return _maps.Find(map => map.TargetStudyUID == targetStudyUid).FirstOrDefault();
        }

        public List<TeachingFileMapInfo> GetTeachingFileMapInfoBySourceStudyUid(string sourceStudyUid)
        {
            return _maps.Find(map => map.SourceStudyUID == sourceStudyUid);
        }

        public TeachingFileMapInfo GetFirstTeachingFileMapInfoBySourcePatient(PatientIdentifier patientIdentifier)
        {
            return _maps.Find(map => map.SourcePatientID == patientIdentifier.PatientID && map.SourcePatientGroup == patientIdentifier.PatientGroup).FirstOrDefault();
        }

        /// <summary>
        /// The anonymized patient of the archive's teaching files (null before one is stored).
        /// </summary>
        public PatientInfo GetTeachingFilePatientInfoByTargetPatientId(string targetPatientId)
        {
            PatientStudyInfo study = _archive.Index().FindStudies(new PatientStudiesFilter()).FirstOrDefault(o => o.PatientID == targetPatientId);
            return study == null ? null : new PatientInfo { PatientID = study.PatientID, PatientGroup = study.PatientGroup, FirstName = study.FirstName, LastName = study.LastName };
        }

        public TeachingFileMapInfo GetTeachingFileInfoIfStudyIsInProgress(string sourceStudyUid)
        {
            return _maps.Find(map => map.SourceStudyUID == sourceStudyUid && string.IsNullOrEmpty(map.TargetStudyUID)).FirstOrDefault();
        }

        public void ClearTeachingFileMapInfoIfInProgress(string sourceStudyUid)
        {
            _maps.Delete(map => map.SourceStudyUID == sourceStudyUid && string.IsNullOrEmpty(map.TargetStudyUID));
        }

        public void InsertUpdateTeachingFile(TeachingFileMapInfo teachingFileMapInfo)
        {
            _maps.InsertUpdateTeachingFile(teachingFileMapInfo);
        }

        List<TeachingFileMapInfo> ITeachingFileMapData.GetTeachingFileMapInfoByTargetPatientId(string targetPatientId) { throw new NotSupportedException(); }
        List<TeachingFileMapInfo> ITeachingFileMapData.GetTeachingFileMapInfoBySourcePatient(PatientIdentifier patientIdentifier) { throw new NotSupportedException(); }
        bool ITeachingFileMapData.SourceStudyHasTeachingFile(string sourceStudyUid) { throw new NotSupportedException(); }
        bool ITeachingFileMapData.SourceStudyHasRISReport(string targetStudyUid) { throw new NotSupportedException(); }
        List<TeachingFileMapInfo> ITeachingFileMapData.StudyPatientHasTeachingFile(string studyUid) { throw new NotSupportedException(); }
        List<TeachingFileMapInfo> ITeachingFileMapData.FindTeachingFilesByFilter(TeachingFileMapInfo filter) { throw new NotSupportedException(); }
        void ITeachingFileMapData.DeleteTeachingFileMapById(long id) { throw new NotSupportedException(); }
        void ITeachingFileMapData.RemoveAllSettingsByUid(string sourceStudyUid, string targetStudyUid) { throw new NotSupportedException(); }
        void ITeachingFileMapData.RemoveAllSettingsById(long id) { throw new NotSupportedException(); }
    }
}
