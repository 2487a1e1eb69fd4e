/*
 * Declares the management of defined critical findings by name, plus reading and inserting study
 * finding records. It has no WCF attributes.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IFindingsData
    {
        List<CriticalFinding> ReadDefinedCriticalFindings();
        CriticalFinding ReadCriticalFinding(string name);
        void InsertCriticalFinding(CriticalFinding finding);
        void UpdateCriticalFinding(CriticalFinding finding);
        void DeleteCriticalFinding(string name);
        // Finding Records
        List<StudyFindingsRecord> ReadStudyFindingRecordsByDateRange(DateTime? dateFrom, DateTime? dateTo);
        /// <summary>
        /// The insert returns a nullable decimal, so callers must handle a null result.
        /// </summary>
        decimal? InsertStudyFindingRecord(StudyFindingRecord record);
    }
}
