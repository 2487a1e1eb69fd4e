/*
 * WCF read contract for procedure code relationships. It returns ProcedureCodeRelationshipInfo
 * records, which carry code text and descriptions beside the ids. Lookups go by relationship id,
 * by filter, by the two code ids plus a type, or by one or several code strings.
 */
using System.ServiceModel;

namespace Meltavex.HealthInformation
{
	[ServiceContract]
	public interface IReadProcedureCodeRelationships
	{
		[OperationContract]
		ProcedureCodeRelationshipInfo[] GetAllProcedureCodeRelationships();

		[OperationContract]
		ProcedureCodeRelationshipInfo[] FindProcedureCodeRelationships( ProcedureCodeRelationshipFilter filter );

		[OperationContract]
		ProcedureCodeRelationshipInfo GetProcedureCodeRelationship( long id );

		/// <summary>
		/// This overload finds a single relationship from both integer code ids together with the
		/// byte type, not from the relationship id.
		/// </summary>
		[OperationContract]
		ProcedureCodeRelationshipInfo GetProcedureCodeRelationship( int procedureCodeID, int relatedProcedureCodeID, byte type );

		[OperationContract]
		ProcedureCodeRelationshipInfo[] GetProcedureCodeRelationships( string procedureCode );

		/// <summary>
		/// This overload accepts several code strings in one call, where the other accepts one.
		/// </summary>
		[OperationContract]
		ProcedureCodeRelationshipInfo[] GetProcedureCodeRelationships( string[] procedureCodes );
	}
}
