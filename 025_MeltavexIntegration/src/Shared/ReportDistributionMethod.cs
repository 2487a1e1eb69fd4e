using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
	/// <summary>
	///	<param name = "EmailReport">Send an email with the report as an attachment.</param>
	///	<param name = "EmailReportWithKeyImages">Email the report with the attachment.</param>
	///	<param name = "EmailLink">Send an email with a link.</param>
	///	<param name = "FaxReport">Send the report to a fax machine as an attachment.</param>
	///	<param name = "FaxReportWithKeyImages">Fax the report with a attached key images.</param>
	///	<param name = "None">No method.</param>
	///</summary>
	[Serializable, DataContract]
	public enum ReportDistributionMethod
	{
		/// <summary>
		/// Send an email with the report as an attachment.
		/// </summary>
		[EnumMember]			 EmailReport,

		/// <summary>
		/// Email the report with the attachment.
		/// </summary>
		[EnumMember]  EmailReportWithKeyImages,

		/// <summary>
		/// Send an email with a link.
		/// </summary>
		[EnumMember]				EmailLink,

		/// <summary>
		/// Send the report to a fax machine as an attachment.
		/// </summary>
		[EnumMember]			    FaxReport,

		/// <summary>
		/// Fax the report with a attached key images.
		/// </summary>
		[EnumMember]   FaxReportWithKeyImages,

		/// <summary>
		/// No method.
		/// </summary>
		[EnumMember]					None
	}

}
