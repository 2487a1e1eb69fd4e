/*
 * Declares one preliminary-report lookup by study UID, patient group and patient ID. The interface
 * has no ServiceContract attribute.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IReadPreliminaryReport
    {
        [OperationContract(Name = "PrelimReports_05_01_03")]
        PreliminaryImpressionGroup FindPreliminaryReports(string studyUID, string patientGroup, string patientID);
    }
}
