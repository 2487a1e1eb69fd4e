/*
 * Something a drag can move: DragEdit receives x and y deltas, DragEnd finishes the drag, and
 * Cursor gives the cursor to show.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    public interface IDraggable
    {
        void DragEdit(float dx, float dy);
        void DragEnd();

        AnnotationCursor Cursor { get; }
    }
}
