using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Common.Configuration;

namespace Meltavex.Common.Remoting
{
    /// <summary>
    /// Knows the connect points of each product and picks the preferred one. The connect points of
    /// a product are kept in the file "{product}.connectpoint" in the all-users folder, one
    /// "address:port" a line. The nearest one (this machine, then the LAN, then the WAN) that the
    /// product's tester accepts is preferred; points of the same distance keep the file's order.
    /// </summary>
    public static class ConnectPointManager
    {
        /// <summary>
        /// The product whose connect points the parameterless members read: the PACS server.
        /// </summary>
        public const string DefaultProduct = "Server";

        private static readonly Dictionary<string, IConnectPointTester> _testers = new Dictionary<string, IConnectPointTester>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sets the tester that a connect point of the product must pass to be preferred.
        /// </summary>
        public static void SetProductConnectionTester(string product, IConnectPointTester tester)
        {
            lock (_testers)
            {
                _testers[product] = tester;
            }
        }

        /// <summary>
        /// Tells whether any connect point of the default product is known.
        /// </summary>
        public static bool ContainsConnectPoints()
        {
            return GetConnectPoints(DefaultProduct).Length > 0;
        }

        /// <summary>
        /// Gets the preferred connect point of the default product.
        /// </summary>
        /// <returns>False if none is known or none passes its tester.</returns>
        public static bool TryGetPreferredConnectPoint(out ConnectPoint connectPoint)
        {
            try
            {
                connectPoint = GetPreferredConnectPoint(DefaultProduct);
                return true;
            }
            catch (InvalidOperationException)
            {
                connectPoint = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the nearest connect point of the product that its tester accepts.
        /// </summary>
        /// <exception cref="InvalidOperationException">No connect point is known or none passes the tester.</exception>
        public static ConnectPoint GetPreferredConnectPoint(string product)
        {
            IConnectPointTester tester;
            lock (_testers)
            {
                _testers.TryGetValue(product, out tester);
            }

            Exception lastFailure = null;
            var candidates = GetConnectPoints(product)
                .Select(p => new { Point = p, Type = ConnectPoint.GetConnectionType(p.Address) })
                .Where(c => c.Type != ConnectPoint.ConnectionTypes.None)
                .OrderBy(c => c.Type);

            foreach (var candidate in candidates)
            {
                if (tester == null)
                    return candidate.Point;

                try
                {
                    tester.Test(candidate.Point);
                    return candidate.Point;
                }
                catch (Exception ex)
                {
                    lastFailure = ex;
                }
            }

            throw new InvalidOperationException(string.Format("No usable connect point is known for {0}.", product), lastFailure);
        }

        private static ConnectPoint[] GetConnectPoints(string product)
        {
            string path = Path.Combine(Settings.AllUsersFolder, product + ".connectpoint");
            if (!File.Exists(path))
                return new ConnectPoint[0];

            return File.ReadAllLines(path)
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(ConnectPoint.Parse)
                .ToArray();
        }
    }
}
