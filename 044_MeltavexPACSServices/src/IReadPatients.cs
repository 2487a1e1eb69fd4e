/*
 * Defines a session-bound WCF contract that reads patients through a filter or by identifier, and
 * lists distinct patient groups.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadPatients")]
    public interface IReadPatients
    {
        [OperationContract(Name = "Pat_05_01_01")]
        List<PatientInfo> ReadPatients(PatientFilter filter);
        [OperationContract(Name = "Pat_05_01_02")]
        PatientInfo ReadPatient(PatientIdentifier patientID);
        /// <summary>
        /// This operation and the next take no arguments and return plain strings.
        /// </summary>
        [OperationContract(Name = "Pat_05_01_03")]
        List<string> ReadDistinctPatientGroups();
        [OperationContract(Name = "Pat_05_01_04")]
        List<string> ReadDistinctPatientGroupsForUser();

    }
}
