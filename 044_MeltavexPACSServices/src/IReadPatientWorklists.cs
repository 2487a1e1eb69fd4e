/*
 * Defines a session-bound WCF contract with one operation that reads the worklist as
 * PatientStudyInfo items; it takes no arguments.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadPatientWorklists")]
    public interface IReadPatientWorklists
    {
        [OperationContract(Name = "Work_05_01_01")]
        List<PatientStudyInfo> ReadWorklist();
    }
}
