/*
 * Selector usage flag with two values: Match, which is zero, and NoMatch.
 */
namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public enum ImageSetSelectorUsageFlag
    {
        Match,
        NoMatch,
    }
}
