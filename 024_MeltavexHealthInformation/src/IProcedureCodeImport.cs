/*
 * The receiver that an importer feeds. It has two flags and one method for each kind of data,
 * codes and code relationships.
 */
namespace Meltavex.HealthInformation
{
	public interface IProcedureCodeImport
	{
		bool ImportCodes { get; set; }

		bool ImportCodeRelationships { get; set; }

		void ImportProcedureCode( IProcedureCode procedureCode );

		void ImportProcedureCodeRelationships( IProcedureCodeRelationships procedureCodeRelationships );
	}
}
