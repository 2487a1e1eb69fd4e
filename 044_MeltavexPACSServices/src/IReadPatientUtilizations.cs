/*
 * Defines a session-bound WCF contract that reads utilizations by study UID or through a filter.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadPatientUtilizations")]
    public interface IReadPatientUtilizations
    {
        [OperationContract(Name = "Utiliz_05_01_01")]
        List<UtilizationInfo> ReadUtilizations(string studyUID);
        /// <summary>
        /// Shares its C# name with the overload above; the parameter type tells them apart, and
        /// each has its own operation name.
        /// </summary>
        [OperationContract(Name = "Utiliz_05_01_02")]
        List<StudyUtilizationInfo> ReadUtilizations(StudyUtilizationFilter filter);
    }
}
