using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Meltavex.Common.Remoting
{
    /// <summary>
    /// An address and port at which a product (a server, the database) can be reached, written
    /// "address:port".
    /// </summary>
    [Serializable]
    public class ConnectPoint
    {
        /// <summary>
        /// How an address is reached from this machine, from nearest to farthest.
        /// </summary>
        public enum ConnectionTypes
        {
            /// <summary>The address cannot be reached (empty or unknown).</summary>
            None,
            /// <summary>The address is this machine.</summary>
            Local,
            /// <summary>The address is on a subnet of one of this machine's networks.</summary>
            OnLan,
            /// <summary>The address is anywhere else.</summary>
            OnWan
        }

        public ConnectPoint(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Reads a connect point written as "address:port".
        /// </summary>
        public static ConnectPoint Parse(string text)
        {
            int colon = text.LastIndexOf(':');
            if (colon <= 0)
                throw new FormatException(string.Format("'{0}' is not a connect point (address:port).", text));

            return new ConnectPoint(text.Substring(0, colon).Trim(), int.Parse(text.Substring(colon + 1).Trim(), CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Address, Port);
        }

        /// <summary>
        /// Tells how this machine reaches the given host name or address.
        /// </summary>
        public static ConnectionTypes GetConnectionType(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return ConnectionTypes.None;

            IPAddress[] addresses;
            IPAddress parsed;
            if (IPAddress.TryParse(address, out parsed))
            {
                addresses = new[] { parsed };
            }
            else
            {
                try
                {
                    addresses = Dns.GetHostAddresses(address);
                }
                catch (SocketException)
                {
                    return ConnectionTypes.None;
                }
            }

            if (addresses.Length == 0)
                return ConnectionTypes.None;

            var local = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .ToArray();

            if (addresses.Any(a => IPAddress.IsLoopback(a) || local.Any(l => l.Address.Equals(a))))
                return ConnectionTypes.Local;

            foreach (var candidate in addresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork))
            {
                foreach (var own in local.Where(l => l.Address.AddressFamily == AddressFamily.InterNetwork && l.IPv4Mask != null))
                {
                    if (IsSameSubnet(candidate, own.Address, own.IPv4Mask))
                        return ConnectionTypes.OnLan;
                }
            }

            return ConnectionTypes.OnWan;
        }

        private static bool IsSameSubnet(IPAddress first, IPAddress second, IPAddress mask)
        {
            byte[] a = first.GetAddressBytes();
            byte[] b = second.GetAddressBytes();
            byte[] m = mask.GetAddressBytes();

            for (int i = 0; i < m.Length; i++)
            {
                if ((a[i] & m[i]) != (b[i] & m[i]))
                    return false;
            }
            return true;
        }
    }
}
