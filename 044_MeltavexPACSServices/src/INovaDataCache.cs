/*
 * Declares one call that writes patient-history study data into a cache.
 */
using System.Collections.Generic;
using System.Timers;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface INovaDataCache
    {
        void WritePatientHistoryStudies(List<FullPatientStudyCacheInfo> patientHistoryInfo);
    }
}
