/*
 * Query criteria for FindProcedureCodes. ID is nullable so it can be left unset.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract]
	public class ProcedureCodeFilter
	{
		[DataMember]
		public Int32?        ID;

		[DataMember]
		public String      Code;

		[DataMember]
		public String Description;
	}
}
