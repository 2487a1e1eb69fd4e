/*
 * Sort direction; Increasing is zero and the default.
 */
namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public enum SortingDirection
    {
        Increasing,
        Decreasing,
    }
}
