/*
 * Defines a session-bound WCF contract that creates route history, lists it through a filter, and
 * deletes either old entries or all of them.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "RouteHistory")]
    public interface IRouteHistory
    {
        [OperationContract(Name = "Route_06_09_01")]
        void CreateRouteHistory(RouteHistory routeHistory);
        [OperationContract(Name = "Route_06_09_02")]
        List<RouteHistoryDisplayInfo> ReadRouteHistoryForDisplay(RouteHistoryFilter filter);
        /// <summary>
        /// This operation and the next take no arguments.
        /// </summary>
        [OperationContract(Name = "Route_06_09_03")]
        void DeleteOldRouteHistory();
        [OperationContract(Name = "Route_06_09_04")]
        void DeleteRouteHistory();
    }
}
