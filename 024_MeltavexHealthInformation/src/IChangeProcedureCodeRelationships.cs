/*
 * WCF service contract for changing procedure code relationships. It saves one relationship and
 * returns a ProcedureCodeRelationship, deletes one by its 64-bit id, deletes by a procedure code
 * id given as a string, or deletes all.
 */
using System.ServiceModel;

namespace Meltavex.HealthInformation
{
	[ServiceContract]
	public interface IChangeProcedureCodeRelationships
	{
		[OperationContract]
		ProcedureCodeRelationship SaveProcedureCodeRelationship( ProcedureCodeRelationship procedureCodeRelationship );

		[OperationContract]
		void DeleteProcedureCodeRelationship( long id );

		[OperationContract]
		void DeleteProcedureCodeRelationships( string procedureCodeID );

		[OperationContract]
		void DeleteAllProcedureCodeRelationships();
	}
}
