using System;
using System.Deployment.Application;
using System.Net;
using System.Net.Sockets;

namespace Meltavex.Common.Remoting
{
    /// <summary>
    /// Finds the PACS server a ClickOnce deployed program was installed from.
    /// </summary>
    public static class Deployment
    {
        /// <summary>
        /// The port the PACS server listens on for remoting calls.
        /// </summary>
        private const ushort DefaultPort = 4000;

        /// <summary>
        /// Detects the host the program was deployed from.
        /// </summary>
        /// <param name="hostName">The name of the deployment host.</param>
        /// <param name="address">The address of the deployment host.</param>
        /// <param name="port">The remoting port of the deployment host.</param>
        /// <returns>False if the program was not deployed over the network.</returns>
        public static bool DetectHostInfo(out string hostName, out string address, out ushort port)
        {
            hostName = null;
            address = null;
            port = 0;

            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return false;
            }

            ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
            Uri location = deployment.ActivationUri ?? deployment.UpdateLocation;
            if (location == null)
            {
                return false;
            }

            hostName = location.Host;
            address = location.Host;
            foreach (IPAddress ip in Dns.GetHostAddresses(location.Host))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    address = ip.ToString();
                    break;
                }
            }
            port = DefaultPort;
            return true;
        }
    }
}
