/*
 * A minimal code-and-description shape that importers hand to
 * IProcedureCodeImport.ImportProcedureCode.
 */
namespace Meltavex.HealthInformation
{
	public interface IProcedureCode
	{
		string Code { get; set; }

		string Description { get; set; }
	}
}
