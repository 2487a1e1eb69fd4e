/*
 * Defines a session-bound WCF contract of read-only pathology lookups: organ systems, pathologic
 * categories, quality and difficulty lists, and anatomic locations.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "Pathology")]
    public interface IPathologyData
    {
        [OperationContract(Name = "Path_03_02_01")]
        List<OrganSystemInfo> ReadOrganSystemInfos();
        [OperationContract(Name = "Path_03_02_02")]
        List<PathologicCategoryInfo> ReadPathologicCategoryInfos();
        [OperationContract(Name = "Path_03_02_03")]
        List<QualityInfo> ReadQualityInfos();
        [OperationContract(Name = "Path_03_02_04")]
        List<DifficultyInfo> ReadDifficultyInfos();
        /// <summary>
        /// Looks up locations by organ-system name; the next operation does the same by integer ID.
        /// </summary>
        [OperationContract(Name = "Path_03_02_05")]
        List<AnatomicLocationInfo> GetAnatomicLocationByOrganSystem(string organSystemName);
        [OperationContract(Name = "Path_03_02_06")]
        List<AnatomicLocationInfo> GetAnatomicLocationByOrganSystemID(int organSystemId);
        /// <summary>
        /// Returns a single AnatomicLocationInfo rather than a list.
        /// </summary>
        [OperationContract(Name = "Path_03_02_07")]
        AnatomicLocationInfo GetAnatomicLocationById(int id);
    }
}
