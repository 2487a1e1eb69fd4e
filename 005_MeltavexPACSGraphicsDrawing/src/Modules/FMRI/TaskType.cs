/*
 * Declares three task labels: TASK, REST and IGNORE.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	public enum TaskType
	{
		TASK,
		REST,
		IGNORE
	}
}
