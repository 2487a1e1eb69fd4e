/*
 * Format requested from GetDiagnosticReport; each member is marked for data-contract
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
	[Serializable, DataContract]
	public enum ReportFormat
	{
		[EnumMember]	  AUDIO,

		[EnumMember]	AUTOTEXT,

		[EnumMember]		 HTML,

		[EnumMember]		  PDF
	}
}
