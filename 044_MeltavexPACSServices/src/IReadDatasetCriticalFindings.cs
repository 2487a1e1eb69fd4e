/*
 * Defines a session-bound WCF contract that reads dataset critical findings by study UID, instance
 * UID or finding text, and reads the latest dataset modification date.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode= SessionMode.Required, Name="ReadDatasetCriticalFindings")]
    public interface IReadDatasetCriticalFindings
    {
        [OperationContract(Name = "Find_07_01_05")]
        List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByStudyUID(string studyUID);
        [OperationContract(Name = "Find_07_01_06")]
        List<DatasetsCriticalFindingsInfo> ReadDatasetCriticalFindings(string instanceUID);
        [OperationContract(Name = "Find_09_01_01")]
        List<DatasetsCriticalFindingsInfo> ReadDatasetsCriticalFindingsByFinding(string finding);
        /// <summary>
        /// Returns DatasetsCriticalFindingsStudyInfo items, a different type from the first
        /// operation, which also takes a study UID.
        /// </summary>
        [OperationContract(Name = "Find_07_01_07")]
        List<DatasetsCriticalFindingsStudyInfo> ReadDatasetsCriticalFindingsDetailsByStudyUID(string studyUID);
        /// <summary>
        /// The return is a nullable DateTime, so callers must handle a null result.
        /// </summary>
        [OperationContract(Name = "Find_07_01_08")]
        DateTime? ReadMaxDatasetModifiedDate();
    }
}
