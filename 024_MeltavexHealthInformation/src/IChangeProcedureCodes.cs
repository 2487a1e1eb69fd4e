/*
 * WCF service contract for changing procedure codes: save one and get a ProcedureCode back, delete
 * one by integer id, or delete all.
 */
using System.ServiceModel;

namespace Meltavex.HealthInformation
{
	[ServiceContract]
	public interface IChangeProcedureCodes
	{
		[OperationContract]
		ProcedureCode SaveProcedureCode( ProcedureCode procedureCode );

		[OperationContract]
		void DeleteProcedureCode( int id );

		[OperationContract]
		void DeleteAllProcedureCodes();
	}
}
