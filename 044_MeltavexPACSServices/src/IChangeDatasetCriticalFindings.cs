/*
 * Defines a WCF contract that writes and removes the critical findings on a dataset, keyed by
 * instance UID. SessionMode.Required means each endpoint's binding must support sessions, or the
 * service host throws when it opens.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeCriticalFindings")]
    public interface IChangeDatasetCriticalFindings
    {
        /// <summary>
        /// Clients match on this Name string rather than on the C# method name, so changing the
        /// string breaks existing callers.
        /// </summary>
        [OperationContract(Name = "Find_07_01_02")]
        void InsertOrUpdateDatasetsCriticalFindings(
            DatasetsCriticalFinding finding,
            string instanceUID);
        [OperationContract(Name = "Find_07_01_03")]
        void DeleteDatasetCriticalFinding(
            string instanceUID,
            string finding);
        /// <summary>
        /// Takes only the instance UID, while the singular delete above also needs the finding
        /// text.
        /// </summary>
        [OperationContract(Name = "Find_07_01_04")]
        void DeleteDatasetCriticalFindings(
            string instanceUID);
    }
}
