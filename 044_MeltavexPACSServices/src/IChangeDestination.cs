/*
 * Defines a session-bound WCF contract for managing routing destinations. It covers creating,
 * updating, deleting and changing status by integer ID, and assigning per-user defaults.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeDestination")]
    public interface IChangeDestination
    {
        [OperationContract(Name = "Dest_06_01_01")]
        void CreateDestination(Destination destination);
        [OperationContract(Name = "Dest_06_01_02")]
        void UpdateDestination(Destination destination);
        /// <summary>
        /// Changes only the status, by ID, so the caller does not resend a full Destination.
        /// </summary>
        [OperationContract(Name = "Dest_06_01_03")]
        void UpdateDestinationStatus(int destinationID, DestinationStatus status);
        [OperationContract(Name = "Dest_06_01_04")]
        void DeleteDestination(int destinationID);
        /// <summary>
        /// Takes the same UserDestinationInfo list type that
        /// IReadDestination.ReadAllUserDestinations returns.
        /// </summary>
        [OperationContract(Name = "Dest_06_01_05")]
        void SetDefaultDestinations(List<UserDestinationInfo> userDestinations);
    }
}
