/*
 * Defines a session-bound WCF contract that inserts or updates where a dataset is stored, given a
 * byte storage type and a location string.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name="ChangeStorageReferences")]
    public interface IChangeStorageReferences
    {
        [OperationContract(Name="Stor_07_01_01")]
        void InsertOrUpdateStorageReference(long datasetID, byte storageType, string location);
        /// <summary>
        /// Identifies the dataset by instance UID instead of the numeric datasetID the call above
        /// takes.
        /// </summary>
        [OperationContract(Name="Stor_07_01_02")]
        void InsertOrUpdateStorageReferenceByInstanceUID(string instanceUID, byte storageType, string location);
    }
}
