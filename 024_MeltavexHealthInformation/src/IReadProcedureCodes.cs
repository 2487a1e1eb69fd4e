/*
 * WCF read contract for procedure codes, returning ProcedureCodeInfo. It returns all codes, those
 * matching a ProcedureCodeFilter, or one code looked up by integer id or by code string.
 */
using System.ServiceModel;

namespace Meltavex.HealthInformation
{
	[ServiceContract]
	public interface IReadProcedureCodes
	{
		[OperationContract]
		ProcedureCodeInfo[] GetAllProcedureCodes();

		[OperationContract]
		ProcedureCodeInfo[] FindProcedureCodes( ProcedureCodeFilter filter );

		[OperationContract]
		ProcedureCodeInfo GetProcedureCode( int id );

		[OperationContract]
		ProcedureCodeInfo GetProcedureCode( string code );
	}
}
