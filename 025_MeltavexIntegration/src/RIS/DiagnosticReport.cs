using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Unlike StandardDiagnosticReport, ReportText here is carried as given, with nothing derived
    /// from HTML. CreationDate is non-nullable and reads DateTime.MinValue when unset.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiagnosticReport
    {
        /// <summary>
        /// DataContractSerializer does not call this constructor when deserializing.
        /// </summary>
        public DiagnosticReport()
        {
        }

        /// <summary>
        /// The ID of the report.
        /// </summary>
        [DataMember]
        public long ReportID { get; set; }

        /// <summary>
        /// The name of the reporting doctor.
        /// </summary>
        [DataMember]
        public string ReportingPhysicianName { get; set; }

        /// <summary>
        /// The status of the report.
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// The creation date of the report.
        /// </summary>
        [DataMember]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The report type.
        /// </summary>
        [DataMember]
        public string ReportType { get; set; }

        /// <summary>
        /// The report text with escapped characters to allow XML to parse it.
        /// </summary>
        [DataMember]
        public string ReportText { get; set; }
    }
}
