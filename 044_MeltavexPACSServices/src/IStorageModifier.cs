using System;
using System.IO;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Write-side storage access; it is IDisposable, so whoever creates it owns it and must dispose
    /// it.
    /// </summary>
    public interface IStorageModifier : IDisposable, IStorageProvider
    {
        /// <summary>
        /// Stores the input data.
        /// </summary>
        /// <returns>The identifier of the stored data.</returns>
        string StoreData(Stream streamToWrite, StorageDataInfo dataInfo);

        /// <summary>
        /// Moves the given file to the location described by the data info.
        /// </summary>
        /// <param name="fileName">The file to move</param>
        /// <param name="dataInfo">The data info describing the target location</param>
        /// <returns>The new file name</returns>
        string MoveFile(string fileName, StorageDataInfo dataInfo);

        /// <summary>
        /// When recoverable is true, the study should still be possible to restore after this call.
        /// </summary>
        void DeleteStudy(StorageDataInfo dataInfo, bool recoverable);

        void DeleteData(StorageDataInfo dataInfo, bool recoverable);

        /// <summary>
        /// Checks if the input file exists on the PACS controller
        /// </summary>
        /// <param name="dataInfo">data info</param>
        /// <returns>Whether the input file is at the input storageLocation.</returns>
        bool DataExists(StorageDataInfo dataInfo);

        /// <summary>
        /// Gives the settings this modifier writes with, as exposed through IStorageSettings.
        /// </summary>
        IStorageSettings Settings { get; }
    }
}
