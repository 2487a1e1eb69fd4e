using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    /// <summary>
    /// Criteria for selecting StandardDiagnosticReport entries by short name and user name.
    /// </summary>
    [Serializable]
    [DataContract]
	public class StandardDiagnosticReportFilter
	{
        /// <summary>
        /// The short report name on which to filter the results if not null.
        /// </summary>
        [DataMember]
        public string ShortReportName { get; set; }

        /// <summary>
        /// The user name of the person who last modified the report.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }
	}
}
