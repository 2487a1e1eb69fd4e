/*
 * Defines a session-bound WCF contract that inserts preliminary reports.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangePreliminaryReport")]
    public interface IChangePreliminaryReport
    {
        [OperationContract(Name = "PrelimReports_07_01_02")]
        void InsertPreliminaryReport(PreliminaryReportInfo prelimInfo);

        /// <summary>
        /// Lacks an OperationContract attribute, so WCF does not publish it as part of this
        /// contract.
        /// </summary>
        string GetCustomPreliminaryResults();
    }
}
