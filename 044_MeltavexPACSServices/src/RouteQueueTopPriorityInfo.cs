using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Contains the info about a data set that need to be routed
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteQueueTopPriorityInfo
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public int ID
        {
            // Queue row widened with patient, study, series, instance and storage values, so a
            // router can send the image without further lookups. The routing members share names
            // with RouteQueue and must stay in step with it.
            get;
            set;
        }
        /// <summary>
        /// The destination that this data set will be routed to.
        /// </summary>
        [DataMember()]
        public int DestinationID
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the time this dataset was queued.
        /// If over the threshold this dataset will be preferentially routed.
        /// </summary>
        [DataMember()]
        public DateTime TimeQueued
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the priority that this data set has. The higher the number,
        /// the preferentially it will be routed.
        /// </summary>
        [DataMember()]
        public byte Priority
        {
            get;
            set;
        }

        /// <summary>
        /// The status of the item in the queue.  If this is grater than
        /// 0 it will not be routed again.
        /// </summary>
        [DataMember()]
        public byte Status
        {
            // A byte status code, 0-255. It follows the same rule as RouteQueue.Status.
            get;
            set;
        }

        /// <summary>
        /// The dataset number that will be routed.
        /// </summary>
        [DataMember()]
        public long Dataset
        {
            get;
            set;
        }

        /// <summary>
        /// A value representing the next time this dataset will be tried.
        /// </summary>
        [DataMember()]
        public DateTime? NextTryTime
        {
            // Nullable, so null means no retry time has been set.
            get;
            set;
        }

        /// <summary>
        /// An integer that tells how many more times this dataset will be tried.
        /// </summary>
        [DataMember()]
        public int RemainingTries
        {
            // Nothing here keeps the count from going below 0. Callers that decrement it must stop
            // at 0.
            get;
            set;
        }

        /// <summary>
        /// A flag that determines if an image that already exist on the destination
        /// should be overwritten with this one.
        /// </summary>
        [DataMember()]
        public bool OverwriteExisting
        {
            get;
            set;
        }

        /// <summary>
        /// The patient group of the patient.
        /// </summary>
        [DataMember()]
        public string PatientGroup
        {
            get;
            set;
        }

        /// <summary>
        /// The patient ID of the patient.
        /// </summary>
        [DataMember()]
        public string PatientID
        {
            get;
            set;
        }

        /// <summary>
        /// The study UID of this image.
        /// </summary>
        [DataMember()]
        public string StudyUID
        {
            get;
            set;
        }

        /// <summary>
        /// The facility this patient is in.
        /// </summary>
        [DataMember()]
        public int FacilityID
        {
            // FacilityID is a plain int, so a missing facility arrives as 0.
            get;
            set;
        }

        /// <summary>
        /// The modality of this dataset.
        /// </summary>
        [DataMember()]
        public string Modality
        {
            get;
            set;
        }

        /// <summary>
        /// The series UID that will be routed
        /// </summary>
        [DataMember()]
        public string SeriesUID
        {
            get;
            set;
        }

        /// <summary>
        /// The series ID that will be routed.
        /// </summary>
        [DataMember()]
        public long Series
        {
            // Series is the numeric series key (long). It is different from SeriesUID, the DICOM
            // string UID, and the two must not be interchanged.
            get;
            set;
        }

        /// <summary>
        /// The instance number of the image that will be routed.
        /// </summary>
        [DataMember()]
        public int InstanceNumber
        {
            // An int, so the value 0 cannot be told apart from an unset instance number.
            get;
            set;
        }

        /// <summary>
        /// The instance UID of the image that will be routed.
        /// </summary>
        [DataMember()]
        public string InstanceUID
        {
            get;
            set;
        }

        /// <summary>
        /// The location of the image data on disk.
        /// </summary>
        [DataMember()]
        public string StorageLocation
        {
            // The path is taken as stored. Together with StorageID it locates the image file.
            get;
            set;
        }

        /// <summary>
        /// The ID of the storage the image data is stored in.
        /// </summary>
        [DataMember()]
        public byte? StorageID
        {
            // Nullable, so null means no storage is recorded for the image. Unlike
            // StorageReference.StorageID, which is a plain byte, this one can be absent.
            get;
            set;
        }
    }
}
