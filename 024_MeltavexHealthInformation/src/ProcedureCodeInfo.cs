/*
 * Flat data contract returned by IReadProcedureCodes. It carries the same id, code and description
 * as ProcedureCode.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract]
	public class ProcedureCodeInfo
	{
		[DataMember]
		public Int32       ID { get; set; }

		[DataMember]
		public String    Code { get; set; }

		[DataMember]
		public String Description { get; set; }
	}
}
