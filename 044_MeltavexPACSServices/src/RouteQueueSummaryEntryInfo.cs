using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This contains all the display info about a queue.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteQueueSummaryEntryInfo
    {
        /// <summary>
        /// The priority of the image that will be routed
        /// </summary>
        [DataMember()]
        public byte Priority
        {
            // Flattened summary row that joins queue, patient, series and destination values so
            // one row can be shown without further calls.
            get;
            set;
        }

        /// <summary>
        /// The status of the dataset that will be routed
        /// </summary>
        [DataMember()]
        public byte Status
        {
            get;
            set;
        }

        /// <summary>
        /// The time the image was queued to be routed
        /// </summary>
        [DataMember()]
        public DateTime TimeQueued
        {
            get;
            set;
        }

        /// <summary>
        /// The next scheduled retry time for this image
        /// </summary>
        [DataMember()]
        public DateTime? NextTryTime
        {
            // Null means no retry is scheduled for this entry.
            get;
            set;
        }

        /// <summary>
        /// The first name of the patient
        /// </summary>
        [DataMember()]
        public string FirstName
        {
            // FirstName and LastName may be null when the patient has no name stored.
            get;
            set;
        }

        /// <summary>
        /// The last name of the patient
        /// </summary>
        [DataMember()]
        public string LastName
        {
            get;
            set;
        }

        /// <summary>
        /// The patient ID of the image that will be routed
        /// </summary>
        [DataMember()]
        public string PatientID
        {
            get;
            set;
        }

        /// <summary>
        /// The patient group of the image that will be routed
        /// </summary>
        [DataMember()]
        public string PatientGroup
        {
            get;
            set;
        }

        /// <summary>
        /// The study Instance UID of the image that will be routed
        /// </summary>
        [DataMember()]
        public string SeriesUID
        {
            // Despite its summary, this holds the series UID, as the property name says. It is a
            // string, not a numeric key.
            get;
            set;
        }

        /// <summary>
        /// The series ID of the image taht will be routed
        /// </summary>
        [DataMember()]
        public string SeriesID
        {
            // SeriesID is the series number as text, different from SeriesUID.
            get;
            set;
        }

        /// <summary>
        /// The modality of the image that will be routed
        /// </summary>
        [DataMember()]
        public string Modality
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the destination the image will be routed to
        /// </summary>
        [DataMember()]
        public string DestinationName
        {
            get;
            set;
        }

        /// <summary>
        /// The ID of the destination the image will be routed to
        /// </summary>
        [DataMember()]
        public int DestinationID
        {
            // DestinationID is an int and must match the RouteQueue.DestinationID of the same row.
            get;
            set;
        }

        /// <summary>
        /// The number of images in the series
        /// </summary>
        [DataMember()]
        public int? NumImages
        {
            // Nullable, so null means the image count is unknown, which is not the same as 0
            // images.
            get;
            set;
        }
    }
}
