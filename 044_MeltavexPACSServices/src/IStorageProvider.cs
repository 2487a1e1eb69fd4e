using Meltavex.Storage;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Shared base of storage readers and modifiers, so a caller can check the backend type before
    /// using either.
    /// </summary>
    public interface IStorageProvider
    {
        /// <summary>
        /// The type of the storage provider.
        /// </summary>
        StorageTypes Type { get; }
    }
}
