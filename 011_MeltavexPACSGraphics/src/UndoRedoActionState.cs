namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The action that changed an undo/redo stack.
    /// </summary>
    public enum UndoRedoActionState
    {
        New,
        Undo,
        Redo,
        BeginTransaction,
    }
}
