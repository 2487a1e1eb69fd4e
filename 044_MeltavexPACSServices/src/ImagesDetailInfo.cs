/*
 * Flattens one image into a single data contract, so each row carries its patient, study and
 * series keys together with the image number, UID, version and size.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class ImagesDetailInfo
    {
        [DataMember]
        public string       PatientID                           { get; set; }

        [DataMember]
        public string       PatientGroup                        { get; set; }

        [DataMember]
        public string       FirstName                           { get; set; }

        [DataMember]
        public string       LastName                            { get; set; }

        [DataMember]
        public string       StudyUID                            { get; set; }

        /// <summary>
        /// Non-nullable; an unset date serializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime     StudyDate                           { get; set; }

        [DataMember]
        public string       Accession                           { get; set; }

        [DataMember]
        public string       SeriesUID                           { get; set; }

        [DataMember]
        public string       Modality                            { get; set; }

        [DataMember]
        public Int32        ImageNumber                         { get; set; }

        [DataMember]
        public string       ImageUID                            { get; set; }

        /// <summary>
        /// A byte, so limited to 0–255.
        /// </summary>
        [DataMember]
        public byte         Version                             { get; set; }

        /// <summary>
        /// Nullable, so a missing size stays null rather than 0.
        /// </summary>
        [DataMember]
        public Int32?       FileSize                            { get; set; }
    }
}
