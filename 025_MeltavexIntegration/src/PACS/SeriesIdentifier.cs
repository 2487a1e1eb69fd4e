using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
    /// <summary>
    /// Holds only SeriesUID. No study or patient keys travel with it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SeriesIdentifier
    {
        /// <summary>
        /// The identifier of the series.
        /// </summary>
        [DataMember]
        public string SeriesUID { get; set; }
    }
}
