/*
 * Declares one call that downloads DICOM datasets using the given storage settings and list of
 * storage items.
 */
using System.Collections.Generic;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IDicomRequestProcessor
    {
        void DownloadDicomDataset(DicomStorageSettings settings, List<StorageDataInfo> dataInfos);
    }
}
