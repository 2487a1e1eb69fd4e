/*
 * Plain data holder that pairs an unsigned source index with an unsigned target index.
 */
namespace Meltavex.Pacs.HangingProtocolStudyPresenter.Commands
{
    sealed class RepositionDisplaySetPresentationGroupCommandParams
    {
        public uint SourceIndex;
        public uint TargetIndex;
    }
}
