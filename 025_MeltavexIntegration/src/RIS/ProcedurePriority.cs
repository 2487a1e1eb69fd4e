/*
 * RIS-side priority for SetPriority; members take implicit values zero to four, in the same order
 * as PACS StudyPriority.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
	[Serializable, DataContract]
	public enum ProcedurePriority
	{
		[EnumMember]			Routine,

		[EnumMember]	   Stat,

		[EnumMember]			High,

		[EnumMember]			Medium,

		[EnumMember]			 Low
	}
}
