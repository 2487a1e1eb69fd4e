/*
 * Defines a session-bound WCF contract that updates patient records and their files and deletes
 * patients.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangePatients")]
    public interface IChangePatients
    {
        [OperationContract(Name = "PatCh_07_01_01")]
        void UpdatePatient(Patient patient);
        /// <summary>
        /// Takes both the current identifier and the new Patient, so the patient's identity can
        /// change in the same call.
        /// </summary>
        [OperationContract(Name = "PatCh_07_01_03")]
        void UpdatePatientFiles(PatientIdentifier currentPatient, Patient newPatient);
        /// <summary>
        /// The recoverable flag is passed through to the implementer with the PatientIdentifier.
        /// </summary>
        [OperationContract(Name = "PatCh_07_01_04")]
        void DeletePatient(PatientIdentifier patientID, bool recoverable);
    }
}
