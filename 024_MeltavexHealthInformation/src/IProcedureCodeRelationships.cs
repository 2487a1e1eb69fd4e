/*
 * Groups one procedure code with the codes related to it, for passing to an importer.
 */
using System.Collections.Generic;

namespace Meltavex.HealthInformation
{
	public interface IProcedureCodeRelationships
	{
		IProcedureCode ProcedureCode { get; set; }
		IEnumerable<IProcedureCode> RelatedProcedureCodes { get; set; }
	}
}
