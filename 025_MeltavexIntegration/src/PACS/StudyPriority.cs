/*
 * Study priority passed to SetStudyPriority; the default value zero is Routine.
 */
namespace Meltavex.Integration.PACS
{
	public enum StudyPriority : byte
	{
		Routine	= 0,

		Stat	= 1,

		High	= 2,

		Medium	= 3,

		Low		= 4,
	}
}
