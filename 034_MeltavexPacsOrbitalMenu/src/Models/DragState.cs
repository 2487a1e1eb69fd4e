/*
 * Drag-and-drop phases; each non-zero value is a distinct power of two.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    public enum DragState
    {
        None = 0,
        DropTarget = 2,
        InsertingItem = 4,
        DroppedInsertingItem = 8
    };
}
