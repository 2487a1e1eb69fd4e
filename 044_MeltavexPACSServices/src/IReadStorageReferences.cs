/*
 * Defines a session-bound WCF contract with one operation that returns storage references for a
 * long ID as a list.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode= SessionMode.Required, Name ="ReadStorageReferences")]
    public interface IReadStorageReferences
    {
        [OperationContract(Name="Stor_05_01_01")]
        List<StorageReferenceInfo> ReadStorageReference(long storageReferenceID);
    }
}
