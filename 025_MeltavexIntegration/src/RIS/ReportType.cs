/*
 * Shares AUDIO and AUTOTEXT with ReportFormat, but adds TEXT and lacks HTML and PDF.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
	/// <summary>
	/// Report formats
	/// </summary>
	[Serializable, DataContract]
	public enum ReportType
	{
		[EnumMember]	 AUDIO,

		[EnumMember]		  TEXT,

		[EnumMember]		AUTOTEXT,
	}
}
