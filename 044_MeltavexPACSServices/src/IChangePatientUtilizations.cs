/*
 * Defines a session-bound WCF contract with one operation that inserts a Utilization record; reads
 * are in IReadPatientUtilizations.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangePatientUtilizations")]
    public interface IChangePatientUtilizations
    {
        [OperationContract(Name = "Utiliz_07_01_01")]
        void InsertUtilization(Utilization utilization);
    }
}
