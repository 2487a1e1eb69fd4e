/*
 * Tests RemotingHelper over .NET Remoting on loopback. Each test finds a free port by starting a
 * TcpListener on port 0, reading the port it was given and stopping it again. The first test hosts
 * an Echo under a name and calls it through a proxy; the second expects version 0.0 when nothing
 * is listening.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Meltavex.Common.Remoting;
using Xunit;

namespace Meltavex.Tests.Remoting
{
    public class RemotingHelperTests
    {
        /// <summary>
        /// Derives from MarshalByRefObject, so calls made through the proxy run on the hosted
        /// instance, and Received shows what arrived.
        /// </summary>
        public class Echo : MarshalByRefObject
        {
            public string[] Received;

            public void Activate(string[] args)
            {
                Received = args;
            }
        }

        [Fact]
        public void HostedObjectIsReachedThroughGetRemoteObjectAndAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var hosted = new Echo();
            RemotingHelper.PrepareHost(port, false);
            RemotingHelper.HostObjectForRemoteAccess(hosted, "MeltavexTestInstance");

            var proxy = RemotingHelper.GetRemoteObject<Echo>("MeltavexTestInstance", "127.0.0.1", port);
            proxy.Activate(new[] { "-study", "1.2.3" });

            // The object returned must be a proxy, and the call must have reached the hosted
            // instance with the same arguments.
            Assert.True(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(proxy));
            Assert.Equal(new[] { "-study", "1.2.3" }, hosted.Received);
        }

        [Fact]
        public void ServerVersionIsZeroWhenNoServerAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // No host is started on this port, so ReadServerVersion gets no answer and must return
            // 0.0.
            Assert.Equal(new Version(0, 0), RemotingHelper.ReadServerVersion("SiteDataService", "127.0.0.1", port));
        }
    }
}
