/*
 * Declares WCF create, read-all, read-by-id, update and delete operations for routing rules, keyed
 * by an integer rule id.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    [ServiceContract]
    public interface IRouteRule
    {
        [OperationContract]
        void CreateRouteRule(RouteRule routeRule);

        [OperationContract]
        List<RouteRule> ReadRouteRules();

        [OperationContract]
        RouteRule ReadRouteRule(int routeRuleID);

        [OperationContract]
        void UpdateRouteRule(RouteRule routeRule);

        [OperationContract]
        void DeleteRouteRule(int routeRuleID);
    }
}
