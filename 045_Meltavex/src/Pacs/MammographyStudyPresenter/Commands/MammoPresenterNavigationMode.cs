/*
 * Mammography presenter navigation direction: Next, which is zero, or Previous.
 */
namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    public enum MammoPresenterNavigationMode
    {
        Next,
        Previous,
    }
}
