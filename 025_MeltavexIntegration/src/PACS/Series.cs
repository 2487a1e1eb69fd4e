/*
 * Data contract for one series within the study named by StudyUID. NumDatasets and IsKeyImages are
 * nullable, so an unknown count or flag stays null instead of reading as 0 or false.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    [Serializable]
    [DataContract]
    public class Series
    {
        [DataMember]
        public string StudyUID { get; set; }

        [DataMember]
        public string SeriesUID { get; set; }

        [DataMember]
        public string Modality { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int? NumDatasets { get; set; }

        [DataMember]
        public bool? IsKeyImages { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }
    }
}
