/*
 * Declares modality reads, a usage toggle and a per-code count for routing prior studies.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IModalitiesData
    {
        List<ModalityInfo> ReadModalities();
        List<ModalityInfo> ReadModalitiesInUse();
        /// <summary>
        /// Returns a byte, so the count is limited to 0 through 255.
        /// </summary>
        byte ReadNumberOfPriorRelatedStudiesToRoute(string code);
        void UpdateModalityUsage(string modality, bool inUse);
    }
}
