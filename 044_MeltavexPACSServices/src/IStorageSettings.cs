namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Marks the settings of one storage type; StorageSettingsResolver reads them from the storage
    /// type's XML, and readers and modifiers hand them out.
    /// </summary>
    public interface IStorageSettings
    {
    }
}
