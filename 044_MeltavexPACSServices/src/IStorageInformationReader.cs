using System.Collections.Generic;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This is an auxilliary interface that should be used to extend ISiteDataInternal
    /// </summary>
    public interface IStorageInformationReader
    {
        /// <summary>
        /// Takes a batch of data infos and returns one list, so many lookups can be made in a
        /// single call.
        /// </summary>
        List<DatasetFileStorageInfo> GetStorageInformation(List<StorageDataInfo> dataInfos);
    }
}
