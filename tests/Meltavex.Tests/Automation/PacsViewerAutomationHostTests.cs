/*
 * Runs the viewer automation host on a free loopback HTTP port and reaches it through a WCF
 * channel for IAutomationProvider. A second ServiceHost stands in for the automation client that
 * receives the ready callback. The order of calls matters. IsAutomated turns true only after
 * RegisterForReadyEvent. The callback and IsHostReady turn true only after SignalReady.
 * Credentials sent through the provider come back out through host.GetDataSourceLogin.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Meltavex.Pacs.AutomationHost;
using Xunit;

namespace Meltavex.Tests.Automation
{
    public class PacsViewerAutomationHostTests
    {
        /// <summary>
        /// ServiceHost is given this object as its service instance, and WCF accepts an instance
        /// only with InstanceContextMode.Single.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class ReadyClient : IClientCallBack
        {
            /// <summary>
            /// Set on a WCF thread when the host calls back, and waited on by the test thread.
            /// </summary>
            public readonly ManualResetEvent Called = new ManualResetEvent(false);

            public void HostReady()
            {
                Called.Set();
            }
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick a free port, which is read back and released so that
        /// WCF can bind it next.
        /// </summary>
        private static string FreeAddress(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return string.Format("http://127.0.0.1:{0}/{1}", port, path);
        }

        // The viewer's start creates the host at the address its setting names (/AutomationHost=),
        // starts it, and signals ready once the main window is shown.
        [Fact]
        public void AClientEchoesIsCalledBackOnReadyAndLogsTheDataSourcesIn()
        {
            string address = FreeAddress("PACSViewerHost");
            IAutomationHost host = new PacsViewerAutomationHost(address);
            host.Start();
            var client = new ReadyClient();
            string clientAddress = FreeAddress("ReadyClient");
            var clientHost = new ServiceHost(client);
            clientHost.AddServiceEndpoint(typeof(IClientCallBack), new BasicHttpBinding(), clientAddress);
            clientHost.Open();
            // The provider endpoint is the host's base address followed by the contract interface
            // name.
            var factory = new ChannelFactory<IAutomationProvider>(new BasicHttpBinding(), address + "/" + typeof(IAutomationProvider).Name);
            try
            {
                IAutomationProvider provider = factory.CreateChannel();
                Assert.Equal("ping", provider.Echo("ping"));
                Assert.False(host.IsAutomated);

                provider.RegisterForReadyEvent(clientAddress);
                Assert.True(host.IsAutomated);
                Assert.False(provider.IsHostReady());
                // WaitOne(0) checks the event without blocking, proving that registering alone
                // does not call back.
                Assert.False(client.Called.WaitOne(0));
                host.SignalReady();
                // Waits up to 10 seconds, because the callback comes over HTTP on another thread.
                Assert.True(client.Called.WaitOne(10000));
                Assert.True(provider.IsHostReady());

                // Credentials are keyed first by data source address, then by field name.
                provider.SetDataSourcesCredentials(new Dictionary<string, Dictionary<string, string>>
                {
                    { "127.0.0.1", new Dictionary<string, string> { { "UserName", "reader" }, { "Password", "secret" } } }
                });
                var login = host.GetDataSourceLogin();
                Assert.Equal("reader", login["127.0.0.1"]["UserName"]);
                Assert.Equal("secret", login["127.0.0.1"]["Password"]);
            }
            finally
            {
                // The client factory, the callback host and the automation host are closed in the
                // reverse of their opening order.
                factory.Close();
                clientHost.Close();
                host.Stop();
            }
        }
    }
}
