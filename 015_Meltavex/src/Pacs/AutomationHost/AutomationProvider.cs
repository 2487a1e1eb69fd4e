using System.Collections.Generic;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// This class lives behind the automation host and can be accessible from outside using WCF
    /// ,this is how that standalone apps connect to that process and invoke these methods remotely.
    /// </summary>
    public class AutomationProvider : IAutomationProvider
    {
        /// <summary>
        /// publicly available service which is consumed by the stand alone apps to register
        /// themselves for a callback when the host becomes ready.
        /// </summary>
        /// <param name="clientAddress"></param>
        public void RegisterForReadyEvent(string clientAddress)
        {
            ChannelFactory<IClientCallBack> authClient = new ChannelFactory<IClientCallBack>( new BasicHttpBinding() ,clientAddress);
            IClientCallBack client = authClient.CreateChannel();

            HostReadyClientNotifier.AddClientCallBack(clientAddress, client);
            AutomationHost.IsAutomated = true;
        }

        /// <summary>
        /// To test whether the machine is up.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public string Echo(string msg)
        {
            return msg;
        }

        /// <summary>
        /// to set the data sources credentials
        /// </summary>
        /// <param name="credentials"></param>
        public void SetDataSourcesCredentials(Dictionary<string, Dictionary<string, string>> credentials)
        {
            AutomationHost.DataSourceLogin = credentials;
            AutomationHost.IsAutomated = true;
        }

        /// <summary>
        /// If the host is ready or not.
        /// </summary>
        /// <returns></returns>
        public bool IsHostReady()
        {
            AutomationHost.IsAutomated = true;
            return HostReadyClientNotifier.IsHostReady();

        }

        /// <summary>
        /// Reroute the debug messages.
        /// </summary>
        public void ReRouteDebugMessages()
        {
            HostDebugAssertRerouter.RerouteDebugMessages();
        }

        /// <summary>
        /// Clears Debug Messages.
        /// </summary>
        public void ClearDebugMessages()
        {
            if (HostDebugAssertRerouter.Listener != null)
            {
                HostDebugAssertRerouter.Listener.ResetMessages();
            }
        }

        /// <summary>
        /// Gets all the debug messages.
        /// </summary>
        /// <returns></returns>
        public string GetDebugMessages()
        {
            string results = string.Empty;
            if (HostDebugAssertRerouter.Listener != null)
            {
                foreach (string message in HostDebugAssertRerouter.Listener.GetMessages())
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        results += message;
                    }
                }
            }

            return results;
        }
    }
}
