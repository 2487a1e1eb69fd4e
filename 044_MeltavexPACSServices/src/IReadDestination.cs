/*
 * Defines a session-bound WCF contract that reads destinations, and the links between users and
 * destinations, by integer IDs. It also declares a test call and an on-call destination property.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadDestination")]
    public interface IReadDestination
    {
        [OperationContract(Name = "Dest_06_03_01")]
        Destination ReadDestination(int destinationID);
        [OperationContract(Name = "Dest_06_03_02")]
        List<Destination> ReadDestinations();
        [OperationContract(Name = "Dest_06_03_03")]
        List<Destination> ReadDestinationsForUser(int userID);
        /// <summary>
        /// Goes the opposite way from ReadDestinationsForUser, from a destination to the user IDs
        /// linked to it.
        /// </summary>
        [OperationContract(Name="Dest_06_03_04")]
        List<Int32> ReadUserIDsForDestination(int destinationID);
        [OperationContract(Name = "Dest_06_03_05")]
        List<UserDestinationInfo> ReadAllUserDestinations();
        [OperationContract(Name = "Dest_06_05_01")]
        void Test(int destinationID);
        /// <summary>
        /// Properties cannot carry OperationContract, so this on-call ID is reachable only on an
        /// implementing object.
        /// </summary>
        int OnCallDestination { get;set; }
    }
}
