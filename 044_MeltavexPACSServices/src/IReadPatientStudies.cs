/*
 * Defines a session-bound WCF contract that reads patient studies by patient, by study UID,
 * through a filter or as older related studies.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode=SessionMode.Required, Name="ReadPatientStudies")]
    public interface IReadPatientStudies
    {
        [OperationContract(Name = "Load_07_01_01")]
        List<PatientStudyInfo> ReadPatientStudiesForPatient(PatientIdentifier patientID);
        /// <summary>
        /// Wraps the PatientIdentifier in PartialQueryParams and returns PartialQueryResults, so
        /// results can come back one page at a time.
        /// </summary>
        [OperationContract(Name = "5_7_1_10")]
        PartialQueryResults<PatientStudyInfo> ReadExtendedPatientStudiesForPatient(PartialQueryParams<PatientIdentifier> patientID);
        /// <summary>
        /// The primary study data and the related-study criteria together choose which older
        /// studies are returned.
        /// </summary>
        [OperationContract(Name = "Load_07_01_04")]
        List<PatientStudyInfo> ReadOlderRelatedPatientStudies(RelatedPatientStudyData primaryStudy, RelatedStudyCriteria relatedStudyCriteria);
        [OperationContract(Name = "Load_07_01_05")]
        List<PatientStudyInfo> ReadStudiesByUID(string studyUID);
        [OperationContract(Name = "Load_07_01_19")]
        List<PatientStudyInfo> FindStudies(PatientStudiesFilter filter);    
    }
}
