/*
 * Carries the one-based source and target group numbers for a reposition request.
 */
namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RepositionDisplaySetPresentationGroupCommandParams
	{
		public uint SourceIndex;

		public uint TargetIndex;
	}
}
