/*
 * Declares caching images for patient-history studies and deleting a study's files, with a
 * recoverable flag.
 */
using System.Collections.Generic;
using System.Timers;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface INovaImagesCache
    {
        void CacheImages(List<FullPatientStudyCacheInfo> patientHistoryInfo);
        void DeleteStudyFromFilesystem(StorageDataInfo studyInfo, bool recoverable);
    }

}
