/*
 * Report lifecycle states, with implicit values from Dictated as zero to Distributed as four.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
	[Serializable, DataContract]
	public enum ReportState
	{
		[EnumMember]		Dictated,

		[EnumMember]	   Transcribed,

		[EnumMember]			Signed,

		[EnumMember]		 Finalized,

		[EnumMember]	   Distributed
	}
}
