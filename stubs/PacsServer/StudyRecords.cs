// Stand-in for the PACS server's study table (its database, not in this source): what the viewer
// gave the server for a study during this run (comments, status, priority, key-image and
// teaching-file flags, password, peer reviews, utilizations), kept in memory and read back.
using System;
using System.Collections.Generic;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class StudyRecords
    {
        public class Record
        {
            public string Comments = "";
            public StudyStatus Status = StudyStatus.New;
            public StudyStatus PreviousStatus = StudyStatus.New;
            public StudyPriority Priority = StudyPriority.Routine;
            public bool HasKeyImages;
            public bool IsTeachingFile;
            public string Password;
            public DateTime PasswordExpiration;
            public readonly List<PeerReview> PeerReviews = new List<PeerReview>();
            public readonly List<Utilization> Utilizations = new List<Utilization>();
        }

        private readonly Dictionary<string, Record> _records = new Dictionary<string, Record>();

        /// <summary>
        /// Runs the change on the study's record (made on first use) under the table's lock.
        /// </summary>
        public T With<T>(string studyUID, Func<Record, T> change)
        {
            lock (_records)
            {
                Record record;
                if (!_records.TryGetValue(studyUID, out record))
                {
                    _records[studyUID] = record = new Record();
                }
                return change(record);
            }
        }

        /// <summary>
        /// The status a transition leads to: checking out and locking keep the status they leave, which
        /// undoing the checkout and unlocking return to.
        /// </summary>
        public static void Apply(Record record, StudyStatusTransition transition)
        {
            switch (transition)
            {
                case StudyStatusTransition.Checkout:
                case StudyStatusTransition.LockForEdit:
                    record.PreviousStatus = record.Status;
                    record.Status = transition == StudyStatusTransition.Checkout ? StudyStatus.Checked_Out : StudyStatus.LockedForEdit;
                    break;
                case StudyStatusTransition.Undo_Checkout:
                case StudyStatusTransition.Unlock:
                    record.Status = record.PreviousStatus;
                    break;
                case StudyStatusTransition.Review:
                    record.Status = StudyStatus.Reviewed;
                    break;
                case StudyStatusTransition.Verify:
                    record.Status = StudyStatus.Verified;
                    break;
                case StudyStatusTransition.Reset_To_New:
                    record.Status = StudyStatus.New;
                    break;
                default:
                    throw new NotSupportedException("Status transition " + transition + " is not kept by this stand-in.");
            }
        }
    }
}
