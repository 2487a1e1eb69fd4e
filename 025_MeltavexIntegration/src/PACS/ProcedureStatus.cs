/*
 * Procedure workflow stages, stored in one byte, that SetStudyProcedureStatus sends to the PACS;
 * Unknown is zero.
 */
namespace Meltavex.Integration.PACS
{
	public enum ProcedureStatus : byte
	{
		Unknown                 = 0,

		Scan_Started            = 1,

		Scan_Complete           = 2,

		Report_Dictated         = 3,

		Report_Transcribed      = 4,

		Report_Needs_Correction = 5,

		Report_Signed           = 6,

		Report_Finalized        = 7,
	}
}
