/*
 * Declares archive-queue calls that take long IDs, plus a batch read returning
 * ArchiveOperationsInfo items. It carries no WCF attributes, so implementers are called directly
 * rather than as a service.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IArchiveOperations
    {
        List<ArchiveOperationsInfo> ReadNextBatchOfArchiveOperations();
        void DeleteArchiveOperation(long ID);
        void UpdateArchiveOperationNumAttempts(long ID);
        void QueueUnarchivedDatasets();
    }
}
