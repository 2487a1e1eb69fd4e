/*
 * Relationship record returned by IReadProcedureCodeRelationships. It holds the five values of
 * ProcedureCodeRelationship plus the code text and description for both the procedure code and the
 * related code.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract]
	public class ProcedureCodeRelationshipInfo
	{
		[DataMember]
		public Int64                         ID { get; set; }

		[DataMember]
		public Int32                 ProcedureCodeID { get; set; }

		[DataMember]
		public Int32         RelatedProcedureCodeID { get; set; }

		[DataMember]
		public Byte                           Priority { get; set; }

		[DataMember]
		public Byte                               Type { get; set; }

		/// <summary>
		/// The text fields for the two codes sit next to the numeric ids above, which they
		/// accompany.
		/// </summary>
		[DataMember]
		public String                       ProcedureCode { get; set; }

		[DataMember]
		public String       ProcedureCodeDescription { get; set; }

		[DataMember]
		public String               RelatedProcedureCode { get; set; }

		[DataMember]
		public String RelatedProcedureCodeDescription { get; set; }
	}
}
