using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This contains all the display info about a queue for the routing history.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RouteHistoryDisplayInfo
    {
        /// <summary>
        /// The unique ID that represents this items
        /// </summary>
        [DataMember()]
        public int ID
        {
            // Same shape as RouteErrorsDisplayInfo, but TimeSent takes the place of LastTryTime
            // and there is no Error member. Clients that bind both types must not expect an error
            // text here.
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
        /// The destination address that will be routed
        /// </summary>
        [DataMember()]
        public string DestinationAddress
        {
            get;
            set;
        }

        /// <summary>
        /// The destination type that will be routed
        /// </summary>
        [DataMember()]
        public byte DestinationType
        {
            // This is a raw byte code with no enum. Its meaning is given by the server, not by
            // this type.
            get;
            set;
        }

        /// <summary>
        /// The last time this image was tried
        /// </summary>
        [DataMember()]
        public DateTime TimeSent
        {
            // Non-nullable, so a missing send time shows as DateTime.MinValue.
            get;
            set;
        }

        /// <summary>
        /// The dataset ID that will be routed.
        /// </summary>
        [DataMember()]
        public string SeriesID
        {
            // The series number is kept as a string, as in the source data, not as a numeric key.
            get;
            set;
        }

        /// <summary>
        /// The instance number of the image that will be routed
        /// </summary>
        [DataMember()]
        public int InstanceNumber
        {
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
        /// The patient group of the Image that will be routed
        /// </summary>
        [DataMember()]
        public string PatientGroup
        {
            get;
            set;
        }

        /// <summary>
        /// The study date the image was acquired
        /// </summary>
        [DataMember()]
        public DateTime StudyDate
        {
            // Non-nullable, so an undated study comes through as DateTime.MinValue.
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
