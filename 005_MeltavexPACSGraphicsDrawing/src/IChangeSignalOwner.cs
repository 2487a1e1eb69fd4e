/*
 * Exposes an object's change signal together with its draw stage and draw type.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IChangeSignalOwner
	{
		ChangeSignal ChangeSignal { get; }
		DrawStage DrawStage { get; }
		DrawType DrawType { get; }
	}
}
