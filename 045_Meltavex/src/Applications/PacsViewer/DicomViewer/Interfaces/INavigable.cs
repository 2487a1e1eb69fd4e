/*
 * Navigation commands: jump to first or last, or step by item or by page.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface INavigable
    {
        void MoveFirst();
        void MoveLast();
        void NextItem();
        void NextPage();
        void PreviousItem();
        void PreviousPage();
    }
}
