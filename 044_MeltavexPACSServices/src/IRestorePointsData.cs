/*
 * Declares listing restore points, reading the deleted datasets at a point and restoring a chosen
 * list.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IRestorePointsData
    {
        string[] ReadDeletedDatasetRestorePoints();
        List<DeletedDatasetInfo> ReadDeletedDatasetInfo(string restorePoint);
        void RestoreDatasets(List<DeletedDatasetInfo> datasets);
    }
}
