/*
 * Describes one image of a series, keyed by SeriesUID, ImageNumber and ImageUID, together with its
 * modification time and its archive, compression and availability state.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
    public class ImagesSeriesInfo
    {
        [DataMember]
        public string       SeriesUID                   { get; set; }

        [DataMember]
        public int          ImageNumber                 { get; set; }

        [DataMember]
        public DateTime     ModifiedDate                { get; set; }

        /// <summary>
        /// Three-state: null, true or false.
        /// </summary>
        [DataMember]
        public bool?        Archived                    { get; set; }

        [DataMember]
        public byte         Version                     { get; set; }

        /// <summary>
        /// CompressionRatio and Availability are nullable bytes, so either null or 0–255.
        /// </summary>
        [DataMember]
        public byte?        CompressionRatio            { get; set; }

        [DataMember]
        public byte?        Availability                { get; set; }

        [DataMember]
        public bool         HasVoiceAnnotation          { get; set; }

        [DataMember]
        public string       ImageUID                    { get; set; }
    }
}
