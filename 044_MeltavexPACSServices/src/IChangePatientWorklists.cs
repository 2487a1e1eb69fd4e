/*
 * Defines a session-bound WCF contract for assigning and unassigning worklist studies.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name="ChangePatientWorklists")]
    public interface IChangePatientWorklists
    {
        [OperationContract(Name = "Work_07_01_01")]
        void AssignWorklistStudy(WorklistStudy study);
        [OperationContract(Name = "Work_07_01_02")]
        void UnAssignWorklistStudy(WorklistStudy study);
        /// <summary>
        /// Works on a user ID rather than a WorklistStudy, unlike the two calls above.
        /// </summary>
        [OperationContract(Name = "Work_07_01_03")]
        void ClearAssignedWorklist(int userID);
    }
}
