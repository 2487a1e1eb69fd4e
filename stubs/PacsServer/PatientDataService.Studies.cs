// Stand-in for the PACS server's patient data service, continued: the study reads and changes the
// viewer's Study menu makes (comments, status, priority, key-image and teaching-file flags, study
// password, peer reviews, utilizations). A study's data come from the archive folder; what the
// viewer changed is kept in StudyRecords for this run and read back. Other members are refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.Stubs.PacsServer
{
    public partial class PatientDataService : IReadStudies, IChangeStudies, IReadPatientPeerReviews, IChangePatientPeerReviews, IChangePatientUtilizations
    {
        private readonly StudyRecords _records = new StudyRecords();

        public StudyInfo ReadStudy(string studyUID)
        {
            PatientStudyInfo study = _archive.Index().FindStudies(new PatientStudiesFilter()).FirstOrDefault(o => o.StudyUID == studyUID);
            if (study == null)
            {
                return null;
            }
            return _records.With(studyUID, record => new StudyInfo
            {
                StudyUID = study.StudyUID,
                StudyID = study.StudyID,
                Accession = study.Accession,
                PatientID = study.PatientID,
                PatientGroup = study.PatientGroup,
                StudyDate = study.StudyDate,
                Modality = study.Modality,
                Institution = study.Institution,
                Comments = record.Comments,
                Status = (int)record.Status,
                PreviousStatus = (int)record.PreviousStatus,
                Priority = (byte)record.Priority,
                HasKeyImages = record.HasKeyImages,
                IsTeachingFile = record.IsTeachingFile
            });
        }

        public string ReadStudyComments(string studyUID)
        {
            return _records.With(studyUID, record => record.Comments);
        }

        public StudyStatus ReadStudyStatus(string studyUID)
        {
            return _records.With(studyUID, record => record.Status);
        }

        /// <summary>
        /// The viewer sends each new stamped entry; the server keeps them one after another.
        /// </summary>
        public void UpdateStudyComments(string studyUID, string comments)
        {
            _records.With(studyUID, record => record.Comments = record.Comments.Length > 0 ? record.Comments + "\r\n\r\n" + comments : comments);
        }

        public void UpdateStudyStatus(string studyUID, StudyStatusTransition transition)
        {
            _records.With(studyUID, record => { StudyRecords.Apply(record, transition); return record; });
        }

        public void UpdateStudyPriority(string studyUID, string accession, PatientIdentifier patientID, StudyPriority priority)
        {
            _records.With(studyUID, record => record.Priority = priority);
        }

        public void UpdateStudyKeyImagesTeachingFile(string studyUID, bool hasKeyImages, bool isTeachingFile)
        {
            _records.With(studyUID, record => { record.HasKeyImages = hasKeyImages; record.IsTeachingFile = isTeachingFile; return record; });
        }

        public void InsertStudyPassword(string studyUID, string password, DateTime expiration)
        {
            _records.With(studyUID, record => { record.Password = password; record.PasswordExpiration = expiration; return record; });
        }

        public List<StudyPasswordInfo> ReadStudyPasswords(string password)
        {
            throw new NotSupportedException();
        }

        public void InsertPeerReview(PeerReview review)
        {
            _records.With(review.StudyUID, record => { record.PeerReviews.Add(review); return record; });
        }

        public List<PeerReviewInfo> ReadPeerReviews(string studyUID)
        {
            return _records.With(studyUID, record => record.PeerReviews.Select(o => new PeerReviewInfo { StudyUID = o.StudyUID, UserID = o.UserID, Position = o.Position, Comment = o.Comment, LastUpdate = o.LastUpdate }).ToList());
        }

        public void InsertUtilization(Utilization utilization)
        {
            _records.With(utilization.StudyUID, record => { record.Utilizations.Add(utilization); return record; });
        }

        List<string> IReadStudies.ReadDistinctStudyInstitutions() { throw new NotSupportedException(); }
        List<StudyInfo> IReadStudies.ReadStudiesForPatient(PatientIdentifier patientID) { throw new NotSupportedException(); }
        List<StudiesStorageInfo> IReadStudies.ReadStudyDetailByStudyUID(string studyUID) { throw new NotSupportedException(); }
        List<StudyInfo> IReadStudies.FindStudies(StudyFilter studyFilter) { throw new NotSupportedException(); }
        List<StudyDicomDetails> IReadStudies.ReadDicomDetailsForStudies(IEnumerable<string> studyUIDs) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyFlags(string studyUID, StudyFlagsInfo studyFlagsInfo) { throw new NotSupportedException(); }
        long IChangeStudies.UpdateStudy(StudyInfo study) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyFiles(string currentStudyUID, PatientIdentifier newPatientID, Study newStudy) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyProcedureStatus(string studyUID, string accession, PatientIdentifier patientID, ProcedureStatus status) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyFacility(string studyUID, int facilityID) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateDicomDetails(string studyUID, string dicomDetails) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyReportAvailability(string studyUID, string accession, PatientIdentifier patientID, bool available) { throw new NotSupportedException(); }
        void IChangeStudies.UpdateStudyStorageType(string studyUID, byte storageTypeID) { throw new NotSupportedException(); }
        void IChangeStudies.DeleteStudy(string studyUID, bool recoverable) { throw new NotSupportedException(); }
        void IChangeStudies.DeleteStudyFiles(string studyUID, bool recoverable) { throw new NotSupportedException(); }
        string IChangeStudies.GenerateDicomUID() { throw new NotSupportedException(); }
        void IChangeStudies.UpdateRadiologistAndPhysicianIDs(int newID, int oldID) { throw new NotSupportedException(); }
        List<PeerReviewInfo> IReadPatientPeerReviews.ReadPeerReviewsForReviewedUser(int userID) { throw new NotSupportedException(); }
        List<PeerReviewSelectFilteredInfo> IReadPatientPeerReviews.FindPeerReviews(PeerReviewFilter filter) { throw new NotSupportedException(); }
    }
}
