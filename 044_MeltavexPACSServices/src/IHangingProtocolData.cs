/*
 * Defines a session-bound WCF contract that reads a user's hanging protocols and inserts, updates
 * or deletes them. Each write comes in two overloads, with and without an explicit user ID.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "HangingProtocolData")]
    public interface IHangingProtocolData
    {
        [OperationContract(Name = "HP_09_01_01")]
        List<HangingProtocolInfo> GetHangingProtocolsByUser(int userID);

        [OperationContract(Name = "HP_09_01_02")]
        void InsertUpdateHangingProtocol(HangingProtocolInfo hangingProtocolData);

        /// <summary>
        /// C# chooses between this overload and the one above by the number of arguments.
        /// </summary>
        [OperationContract(Name = "HP_09_01_02")]
        void InsertUpdateHangingProtocol(HangingProtocolInfo hangingProtocolData, int userID);

        [OperationContract(Name = "HP_09_01_03")]
        void DeleteHangingProtocolById(HangingProtocolInfo hangingProtocolData);

        /// <summary>
        /// Matches the delete above but also takes an explicit user ID.
        /// </summary>
        [OperationContract(Name = "HP_09_01_03")]
        void DeleteHangingProtocolById(HangingProtocolInfo hangingProtocolData, int userID);
    }
}
