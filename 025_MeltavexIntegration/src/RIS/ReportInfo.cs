/*
 * Data contract bundling a report's reporting user, held as a long identifier, with its state,
 * type and format values.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    [Serializable]
    [DataContract]
    public class ReportInfo
    {
        [DataMember]
        public long ReportingUser { get; set; }

        [DataMember]
        public ReportState State { get; set; }

        [DataMember]
        public ReportType Type { get; set; }

        [DataMember]
        public ReportFormat Format { get; set; }
    }
}
