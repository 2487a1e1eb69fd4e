using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This contains all the display info about a queue for the route errors.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteErrorsDisplayInfo
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public int ID
        {
            // Display row for a queue entry that failed. Every value is flattened to a display
            // type so that clients need no lookups.
            get;
            set;
        }

        /// <summary>
        /// The destination name that will be routed
        /// </summary>
        [DataMember()]
        public string DestinationName
        {
            get;
            set;
        }

        /// <summary>
        /// The address of the destination
        /// </summary>
        [DataMember()]
        public string DestinationAddress
        {
            get;
            set;
        }

        /// <summary>
        /// The type of the destination
        /// </summary>
        [DataMember()]
        public byte DestinationType
        {
            // DestinationType is a raw byte code; this type gives no mapping, so clients must
            // interpret the number themselves.
            get;
            set;
        }

        /// <summary>
        /// The last time this image was tried
        /// </summary>
        [DataMember()]
        public DateTime LastTryTime
        {
            // Non-nullable, so an entry that was never tried shows DateTime.MinValue.
            get;
            set;
        }

        /// <summary>
        /// The last error this dataset generated
        /// </summary>
        [DataMember()]
        public string Error
        {
            get;
            set;
        }

        /// <summary>
        /// The dataset ID that will be routed.
        /// </summary>
        [DataMember()]
        public string SeriesID
        {
            // SeriesID is a string, not the long series key, so it cannot be used as an ID without
            // parsing.
            get;
            set;
        }

        /// <summary>
        /// The instance number of the image that will be routed
        /// </summary>
        [DataMember()]
        public int InstanceNumber
        {
            // InstanceNumber is a plain int, so the value 0 cannot be told apart from an unset
            // number.
            get;
            set;
        }

        /// <summary>
        /// The patient ID of the Image that will be routed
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
        /// The studies date the image was acquired
        /// </summary>
        [DataMember()]
        public DateTime StudyDate
        {
            // StudyDate is non-nullable, so a study without a date arrives as DateTime.MinValue.
            get;
            set;
        }

        /// <summary>
        /// The studies anatomical area
        /// </summary>
        [DataMember()]
        public string AnatomicalArea
        {
            get;
            set;
        }
    }
}
