/*
 * Combines six read contracts into one session-bound service named TestConnection; TestConnection
 * itself has no OperationContract attribute.
 */
using System;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "TestConnection")]
    public interface IPassThroughPatientDataService : IReadPatientStudies, IReadStudies, IReadSeries, IReadDatasets, IDatasetProvider, IReadPatients
    {
        /// <summary>
        /// Takes a byte buffer and a timeout and returns a TimeSpan.
        /// </summary>
        TimeSpan TestConnection(byte[] buffer, TimeSpan timeOut);
    }
}
