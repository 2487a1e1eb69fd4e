/*
 * Defines a session-bound WCF contract with one operation that tests a destination by integer ID.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "RouteTester")]
    public interface IRouteDestinationTester
    {
        [OperationContract(Name = "Route_06_11_01")]
        void Test(int destinationID);
    }
}
