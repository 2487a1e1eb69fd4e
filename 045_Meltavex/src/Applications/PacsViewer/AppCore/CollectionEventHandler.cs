namespace Meltavex.Applications.PacsViewer.AppCore
{
    /// <summary>
    /// Raised when a collection is emptied; it carries no item or index.
    /// </summary>
    public delegate void CollectionClearEventHandler();

    /// <summary>
    /// The index is the position the item had in the list when the change happened; it is
    /// unsigned, so a negative position cannot be passed.
    /// </summary>
    public delegate void CollectionEventHandler(object item, uint index);
}
