using System.Collections.Generic;
using System.ServiceModel;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// Any class that wants to call a method at the time when the automation host becomes ready - 
    /// will be registered in the AutomaitonProvider object.
    /// </summary>
    [ServiceContract]
    public interface IClientCallBack
    {
        [OperationContract]
        void HostReady();
    }

    /// <summary>
    /// these methods would be the ones available for all the consumer machines to use.
    /// </summary>
    [ServiceContract]
    public interface IAutomationProvider
    {
        [OperationContract]
        void RegisterForReadyEvent(string clientAddress);
        [OperationContract]
        string Echo(string msg);
        [OperationContract]
        void SetDataSourcesCredentials(Dictionary<string, Dictionary<string, string>> credentials);
        [OperationContract]
        bool IsHostReady();
        [OperationContract]
        void ReRouteDebugMessages();
        [OperationContract]
        void ClearDebugMessages();
        [OperationContract]
        string GetDebugMessages();
    }
}
