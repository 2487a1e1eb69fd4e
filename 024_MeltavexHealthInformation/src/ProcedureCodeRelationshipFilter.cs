/*
 * Criteria for FindProcedureCodeRelationships. There is one nullable field for each property of
 * ProcedureCodeRelationship, so each can stay unset.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract]
	public class ProcedureCodeRelationshipFilter
	{
		[DataMember]
		public Int64?                         ID;

		[DataMember]
		public Int32?                 ProcedureCodeID;

		[DataMember]
		public Int32?         RelatedProcedureCodeID;

		[DataMember]
		public Byte?                         Priority;

		[DataMember]
		public Byte?                             Type;

	}
}
