/*
 * Defines a session-bound WCF contract that creates, reads and lists route errors, and deletes
 * either old errors or all of them.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "RouteErrors")]
    public interface IRouteErrors
    {
        [OperationContract(Name = "Route_06_07_01")]
        void CreateRouteError(RouteError routeError);
        [OperationContract(Name = "Route_06_07_02")]
        RouteError ReadRouteError(int errorID);
        [OperationContract(Name = "Route_06_07_03")]
        List<RouteErrorsDisplayInfo> ReadRouteErrorsForDisplay();
        /// <summary>
        /// This operation and the next take no arguments.
        /// </summary>
        [OperationContract(Name = "Route_06_07_04")]
        void DeleteOldRouteErrors();
        [OperationContract(Name = "Route_06_07_05")]
        void DeleteRouteErrors();
    }
}
