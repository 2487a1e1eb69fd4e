using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace Meltavex.Common.Remoting
{
    /// <summary>
    /// Reaches objects hosted by another process over .NET Remoting TCP channels, and hosts
    /// objects of this process for others to reach.
    /// </summary>
    public static class RemotingHelper
    {
        private static readonly object _channelLock = new object();
        private static IChannel _clientChannel;
        private static readonly Dictionary<int, TcpChannel> _hostChannels = new Dictionary<int, TcpChannel>();

        /// <summary>
        /// Gets a proxy to the object published under the given service name on a host.
        /// </summary>
        /// <typeparam name="T">The interface or class the remote object is used as.</typeparam>
        /// <param name="serviceName">The name the object is published under.</param>
        /// <param name="host">The host name or address of the process that publishes the object.</param>
        /// <param name="port">The TCP port the host listens on.</param>
        /// <returns>A proxy; the connection is made on the first call through it.</returns>
        public static T GetRemoteObject<T>(string serviceName, string host, int port)
        {
            EnsureClientChannel();
            return (T)Activator.GetObject(typeof(T), string.Format("tcp://{0}:{1}/{2}", host, port, serviceName));
        }

        /// <summary>
        /// Reads the version of the server that publishes the given service.
        /// </summary>
        /// <returns>The server version, or 0.0 if it could not be read.</returns>
        public static Version ReadServerVersion(string serviceName, string host, int port)
        {
            try
            {
                return new Version(GetRemoteObject<IVersionData>(serviceName, host, port).GetVersion());
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }

        /// <summary>
        /// Opens the TCP channel on which this process hosts objects for remote access.
        /// </summary>
        /// <param name="port">The port to listen on.</param>
        /// <param name="secure">Whether calls on the channel are authenticated and encrypted.</param>
        public static void PrepareHost(int port, bool secure)
        {
            lock (_channelLock)
            {
                if (_hostChannels.ContainsKey(port))
                {
                    return;
                }

                IDictionary properties = new Hashtable();
                properties["name"] = "tcp host " + port;
                properties["port"] = port;
                if (secure)
                {
                    properties["secure"] = true;
                }

                var serverProvider = new BinaryServerFormatterSinkProvider();
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

                var channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
                ChannelServices.RegisterChannel(channel, secure);
                _hostChannels[port] = channel;
            }
        }

        /// <summary>
        /// Publishes an object under the given name on the channels opened by <see cref="PrepareHost"/>.
        /// </summary>
        /// <param name="instance">The object to publish.</param>
        /// <param name="serviceName">The name callers reach it under.</param>
        public static void HostObjectForRemoteAccess(MarshalByRefObject instance, string serviceName)
        {
            RemotingServices.Marshal(instance, serviceName);
        }

        private static void EnsureClientChannel()
        {
            lock (_channelLock)
            {
                if (_clientChannel != null || _hostChannels.Count > 0)
                {
                    return;
                }

                IDictionary properties = new Hashtable();
                properties["name"] = "tcp client";

                _clientChannel = new TcpClientChannel(properties, new BinaryClientFormatterSinkProvider());
                ChannelServices.RegisterChannel(_clientChannel, false);
            }
        }
    }
}
