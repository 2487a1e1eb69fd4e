/*
 * Names the two procedure code services, one for relationships and one for codes.
 */
namespace Meltavex.HealthInformation
{
	public enum ServiceNames
	{
		ProcedureCodeRelationshipsService,
		ProcedureCodesService
	}
}
