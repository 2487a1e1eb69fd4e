using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Transactions;
using Meltavex.Common.Configuration;
using Meltavex.Common.Data;
using Meltavex.Common.Data.Helpers;
using Meltavex.Common.Remoting;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using Meltavex.Common.SiteControl;
using Meltavex.Common;
using System.Data;
using Devart.Data.PostgreSql;


namespace Meltavex.Data.PostgreSQL
{
    /// <summary>
    /// The connection string manager is a utility class responsible for providing the correct connection 
    /// strings to the Data layer.
    /// 
    /// The Connection string manager allows for the Data layer to quickly and dynamically change and update 
    /// connection points with little or no impact to Clients of the manager.
    /// 
    /// Changes made to the ProductConnectionString property value are immediately reflected by the 
    /// first call to obtain a connection string. The changes string will be parsed and if it's a valid 
    /// connection string it will be immediately used to service data requests.  Subsequent calls for 
    /// the ProductConnectionString will be updated with the the previous value if the new value is null 
    /// or not valid.
    /// 
    /// Notes:	The Connection string manager will look at a file named product.name.connectpoint to determine
    ///         the behavior of the transactional connection string manager.
    /// 
    /// </summary>
    public class ConnectionStringManager
    {
        #region Private "richtext" members. ----------------------------------------------------------------------

        /// <summary>
        /// Once reporting is on, statistics are traced every 15 minutes, with the first report
        /// about two minutes after the class loads.
        /// </summary>
        private static readonly TimeSpan _ReportInterval = TimeSpan.FromMinutes(15);
        /// <summary>
        /// The monitor and replica choice are refreshed every 2 seconds.
        /// </summary>
        private const int _TimerInterval_MilliSeconds = 2000;

        private static DatabaseServerMonitor _ServerMonitor = null;


        // Statistics.
        private static long _TotalLocalConnectionStringsReturned = 0;
        private static long _TotalIneligibleConnectionStringsReturned = 0;
        private static long _TotalConnectionStringsRedirected = 0;
        private static long _TotalEligableConnectionStrings = 0;
        private static bool _RequireConnectionVerification = false;
        private static bool _ConnectionVerified = false;

        /// <summary>
        /// Replica chosen by the last timer tick; readers copy it into a local first because the
        /// timer can replace it at any time.
        /// </summary>
        private static DatabaseServerMonitor.ServerState _ReplicaState;
        private static DateTime _NextReportDateUTC = DateTime.UtcNow.AddMinutes(2);

        private static Timer _Timer = null;

        private static readonly object _InitializationLocker = new object();
        private static ConnectPoint _ConnectPoint = null;
        private static string _MainConnectionString = null;
        private static bool _UseBackupServers = true;
        private static bool _ReportStatistics = false;
        private static Fraction _RequestedRatio = Fraction.Zero;
        private static Fraction _CurrentRatio = Fraction.Zero;
        private static TimeSpan _LagTolerance = TimeSpan.FromMilliseconds(500);
        private static readonly object _LocalConnectionStringLocker = new object();
        private static string _LocalConnectionString = null;
        /// <summary>
        /// The double braces survive interpolation as {0} and {1}, which BuildConnectionString
        /// fills with host and port.
        /// </summary>
        private static string _ConnectionStringFormat = $"Host={{0}};Port={{1}};Database=meltavex;Unicode=True;Integrated Security=True;user id={System.Environment.UserName.ToLower()};transaction scope local=True";

        private static string MainConnectionString
        {
            get
            {
                // Don't lock if we already have a value.
                if (!string.IsNullOrEmpty(_MainConnectionString))
                    return _MainConnectionString;

                // Isolated settings win over dynamic connect points, and both win over the
                // configured connection string.
                if (ProductSettings.Current.IsIsolated)
                {
                    _MainConnectionString = ProductSettings.Current.IsolatedConnectionString;
                }
                else if (DynamicallyBuildConnectionString)
                {
                    var pgConnectPointTester = new PgConnectPointTester();
                    ConnectPointManager.SetProductConnectionTester("Database", pgConnectPointTester);
                    _ConnectPoint = ConnectPointManager.GetPreferredConnectPoint("Database");
                    _MainConnectionString = BuildConnectionString(_ConnectPoint);
                }
                else
                {
                    _MainConnectionString = ProductSettings.Current.ConnectionString;
                }

                // Only the timer and monitor are created under the lock; the string itself may be
                // worked out by two threads at once.
                lock (_InitializationLocker)
                {
                    // The static constructor already starts a timer, so this normally finds one
                    // and creates no monitor; the monitor then comes from the timer tick when
                    // connection strings are built dynamically.
                    if (_Timer == null)
                    {
                        _ServerMonitor = new DatabaseServerMonitor(_MainConnectionString);
                        _Timer = new Timer(OnTimerTick, null, 1, _TimerInterval_MilliSeconds);
                    }
                }

                return _MainConnectionString;
            }
        }

        static bool _TimerProcessing = false;

        #endregion  -----------------------------------------------------------------------------------------------


        #region Initialization handling. -------------------------------------------------------------------------

        // Static constructor to get the timer started.
        static ConnectionStringManager()
        {
            // The first tick fires after 1 ms so the monitor gets its first update almost at once.
            _Timer = new Timer(OnTimerTick, null, 1, _TimerInterval_MilliSeconds);

            var testConnectinPoint = new PgConnectPointTester();
            ConnectPointManager.SetProductConnectionTester("Database", testConnectinPoint);
        }

        #endregion  -----------------------------------------------------------------------------------------------


        #region Public Members. ----------------------------------------------------------------------------------

        /// <summary>
        /// Gets or sets a value that indicates whether this manager will use the backup servers.
        /// </summary>
        public static bool UseBackupServers
        {
            get
            {
                return _UseBackupServers;
            }
            private set
            {
                _UseBackupServers = value;
            }
        }

        /// <summary>
        /// This property indicates whether the statistics are to be reported.
        /// </summary>
        /// <remarks>
        /// This property defaults to false and should only be set to true by a single application
        /// in a given process.
        /// </remarks>
        public static bool ReportStatistics
        {
            get
            {
                return _ReportStatistics;
            }
            set
            {
                _ReportStatistics = value;
            }
        }

        /// <summary>
        /// This property exposes the ratio of connection strings desired to be sent 
        /// made available to an eligible client.
        /// 
        /// eligible client - A client that requests a read only connection string to the database
        ///                   in the hopes the connection string is not to the primary database
        ///                   but instead to a replica database.
        /// </summary>
        public static Fraction RequestedRatio
        {
            get
            {
                return _RequestedRatio;
            }
            private set
            {
                if (_RequestedRatio == value)
                    return;

                _RequestedRatio = value;

                // A new requested ratio resets the current ratio, and setting the same value again
                // leaves it alone.
                CurrentRatio = RequestedRatio;
            }
        }

        /// <summary>
        /// This property exposes the ratio of connection strings that are currently 
        /// being made available to an eligible client.
        /// eligible client - A client that requests a read only connection string to the database
        /// in the hopes the connection string is not to the primary database
        /// but instead to a replica database.
        /// </summary>
        public static Fraction CurrentRatio
        {
            get
            {
                return _CurrentRatio;
            }
            private set
            {
                _CurrentRatio = value;
            }
        }

        /// <summary>
        /// This property exposes the percent of queries to run on a backup server.
        /// </summary>
        public static int PercentOfQueriesToRunOnBackupServer
        {
            get
            {
                // Reports 0 whenever backup servers are off, even if a ratio has been set.
                if ((UseBackupServers == false) ||
                    (RequestedRatio.IsZero == true))
                    return 0;
                else
                    return (int)(RequestedRatio.ToDouble() * 100);
            }
            set
            {
                // Only 0 to 100 is accepted; for example 25 becomes 25/100, reduced to 1/4.
                if (value < 0 || value > 100)
                    throw new NotSupportedException();
                else if (value == 0)
                {
                    RequestedRatio = Fraction.Zero;
                }
                else
                {
                    RequestedRatio = new Fraction(value, 100).GetReduced();
                }
            }
        }

        /// <summary>
        /// This property represents the maximum amount of lag (delay) acceptable for the databases.
        /// </summary>
        public static TimeSpan LagTolerance
        {
            get
            {
                return _LagTolerance;
            }
            set
            {
                _LagTolerance = value;
            }
        }

        /// <summary>
        /// This is the IP address of the preferred read only servers.
        /// </summary>
        public static string PreferredReadOnlyServer
        {
            get;
            set;
        }

        #endregion  -----------------------------------------------------------------------------------------------


        #region Methods. -----------------------------------------------------------------------------------------

        /// <summary>
        /// This method ensures that any connection requests will return valid connection strings due to the 
        /// connection being verified.
        /// 
        /// If this method is not called the connection strings returned might connect to sites that have no knowledge or
        /// management controls of the database.
        /// </summary>
        public static void EnsureConnectionIsVerified()
        {
            // Once set, every request for a connection string throws until ValidateConnections has
            // succeeded.
            _RequireConnectionVerification = true;
        }

        /// <summary>
        /// This property is used to determine if the connection string manager should use the connect 
        /// points to dynamically determine where to connect to the database.
        /// 
        /// This property is primarily used by the DataTransferManager utility.
        /// </summary>
        public static bool DynamicallyBuildConnectionString
        {
            get;
            set;
        }

        /// <summary>
        /// This method provides data layer components to obtain an available connection string to use
        /// for accessing the database. The connection is determined by the location of where 
        /// new connections should be made.
        /// </summary>
        /// <param name="allowWrites">Indicates if the connection is flagged as read/write to the database. </param>
        /// <returns>The connection string to use when making a connection to the Database.</returns>
        public static string GetMainConnectionString(bool allowWrites)
        {
            ValidateCanGiveOutConnections();

            var requestedRatio = CurrentRatio;

            // Writes, ambient transactions and isolated servers always get the main server, so
            // they never land on a replica, and work inside one transaction stays on one server.
            if ((allowWrites == true) ||
                (UseBackupServers == false) ||
                (requestedRatio.IsZero == true) ||
                (Transaction.Current != null) ||
                (ProductSettings.Current.IsIsolated == true))
            {
                // There are no state checks to perform so we just return the main connection 
                // string without any further processing.
                Interlocked.Increment(ref _TotalIneligibleConnectionStringsReturned);
                return MainConnectionString;
            }

            requestedRatio = requestedRatio.GetReduced();

            Interlocked.Increment(ref _TotalEligableConnectionStrings);

            // The counter is read after the increment, so two threads can read the same value and
            // the exact ratio can drift slightly under contention.
            long connectionStringCounter = Interlocked.Read(ref _TotalEligableConnectionStrings);

            // Extract the volatile variable into a local variable.
            var replicaState = ConnectionStringManager._ReplicaState;

            // A replica that lags more than the tolerance is never used, even if the timer picked
            // it earlier.
            if (replicaState == null ||
                replicaState.IsAvailable == false ||
                replicaState.LastMeasuredDelay > ConnectionStringManager.LagTolerance)
            {
                // No suitable replica is available so we just return the main connection 
                // string without any further processing.
                return MainConnectionString;
            }

            // Should we return the redirected connection string or the main connection string?
            if (((connectionStringCounter) % requestedRatio.Denominator) < ((long)requestedRatio.Numerator))
            {
                Interlocked.Increment(ref _TotalConnectionStringsRedirected);
                return replicaState.ConnectionString;
            }

            return MainConnectionString;
        }

        /// <summary>
        /// This method attempts to provide a replica connection that matches the specified criteria.
        /// </summary>
        /// <param name="tolerance">The acceptable replica behind range.</param>
        /// <param name="connectionString">Upon successfully finding on out is returned otherwise out is null.</param>
        /// <returns>True if the out parameter is provided and false otherwise.</returns>
        public static bool TryGetConnectionStringForReplica(TimeSpan tolerance, out string connectionString)
        {
            ValidateCanGiveOutConnections();

            if (ProductSettings.Current.IsIsolated == true)
            {
                throw new Exception("Getting Connection strings to a replica from an isolated server isn't supported.");
            }

            connectionString = null;

            // No monitor means no replica is known, so this returns false rather than throwing.
            if (_ServerMonitor == null)
                return false;

            // Picks the available replica with the smallest lag that is strictly below the
            // tolerance; a lag equal to the tolerance is excluded.
            var bestState = _ServerMonitor.GetAllStates().
                Where(s => (s.IsAvailable == true) && (s.LastMeasuredDelay < tolerance)).
                OrderBy(s => s.LastMeasuredDelay).
                FirstOrDefault();

            if (bestState == null)
                return false;

            connectionString = bestState.ConnectionString;

            return true;
        }

        /// <summary>
        /// This method provides a connection string that matches the specified criteria.
        /// </summary>
        /// <param name="tolerance">The acceptable replica behind range.</param>
        /// <returns>If a connection string is specified in the described range.</returns>
        /// <exception cref="NotSupportedException">If a replica connection does not exist or the requested tolerence can't be met.</exception>
        public static string GetConnectionStringForReplica(TimeSpan tolerance)
        {
            ValidateCanGiveOutConnections();

            if (ProductSettings.Current.IsIsolated)
                throw new Exception("Getting Connection strings to a replica from an isolated server isn't supported.");

            if (_ServerMonitor == null)
                throw new NotSupportedException("Unable to determine a connection string for a replica because no Server Monitor exists.");

            var bestState = _ServerMonitor.GetAllStates()
                .Where(s => (s.IsAvailable == true) && (s.LastMeasuredDelay < tolerance))
                .OrderBy(s => s.LastMeasuredDelay)
                .FirstOrDefault();

            if (bestState == null)
                throw new NotSupportedException("Unable to determine a connection string for a replica because no replica meets the specified criteria.");

            return bestState.ConnectionString;
        }

        /// <summary>
        /// This method provides a connection string that matches the specified criteria, but prefers replicas over a main database if a replica is not found.
        /// </summary>
        /// <param name="tolerance">The acceptable replica behind range.</param>
        /// <returns>If a connection string is prefers a replica over the main database if not found a connection string is specified in the described range.</returns>
        /// <exception cref="NotSupportedException">If no Server Monitor exists.</exception>
        public static string GetConnectionStringPreferReplica(TimeSpan tolerance)
        {
            ValidateCanGiveOutConnections();

            if (ProductSettings.Current.IsIsolated)
                throw new Exception("Getting Connection strings to a replica from an isolated server isn't supported.");

            if (_ServerMonitor == null)
                throw new NotSupportedException("Unable to determine a connection string for a replica because no Server Monitor exists.");

            var bestState = _ServerMonitor.GetAllStates()
                .Where(s => (s.IsAvailable == true) && (s.LastMeasuredDelay < tolerance))
                .OrderBy(s => s.LastMeasuredDelay)
                .FirstOrDefault();

            // If no replica meets the tolerance, the main server is used instead of throwing.
            if (bestState == null)
                return MainConnectionString;

            return bestState.ConnectionString;
        }

        /// <summary>
        /// This method provides a connection string that can be used for local pocess only.  When connects using
        /// this connection string are made we assume that the results will never be used by a client outside the current
        /// process.
        /// </summary>
        /// <returns>Connection string.</returns>
        public static string GetLocalConnectionString()
        {
            ValidateCanGiveOutConnections();

            Interlocked.Increment(ref _TotalLocalConnectionStringsReturned);

            // The local string is cached for the life of the process and not rebuilt if the main
            // connection string changes later.
            if (_LocalConnectionString == null)
            {
                lock (_LocalConnectionStringLocker)
                {
                    if (_LocalConnectionString == null)
                    {
                        var builder = new PgSqlConnectionStringBuilder(MainConnectionString);
                        // The local endpoint is taken to be the main server's port plus one.
                        builder.Port = builder.Port + 1;
                        _LocalConnectionString = builder.ConnectionString;
                    }
                }
            }
            return _LocalConnectionString;
        }

        /// <summary>
        /// this format determines how to build a connection string (see static class constructor for an example).
        /// </summary>
        public static string ConnectionStringFormat
        {
            get
            {
                return _ConnectionStringFormat;
            }
            set
            {
                _ConnectionStringFormat = value;
            }
        }

        /// <summary>
        /// This method forms a connection string from a ConnectionPoint.
        /// </summary>
        /// <param name="connectPoint">Connection point.</param>
        /// <returns>Connection string.</returns>
        internal static string BuildConnectionString(ConnectPoint connectPoint)
        {
            // The format must take the address as {0} and the port as {1}.
            return string.Format(ConnectionStringFormat, connectPoint.Address, connectPoint.Port);
        }

        /// <summary>
        /// This method throws an exception if the connection strings being returned in invalid.
        /// </summary>
        public static void ValidateConnections()
        {
            ValidateConnections(false);
        }

        public static void ValidateConnections(bool inRecoveryIsOk)
        {
            var builder = new PgSqlConnectionStringBuilder(MainConnectionString);
            // The variable is true when the server is a replica in recovery; it is rejected unless
            // inRecoveryIsOk is passed.
            var outOfRecovery = (bool)PgSqlHelper.ExecuteScalar(builder.ConnectionString, CommandType.Text, "SELECT pg_is_in_recovery();");
            if (outOfRecovery && !inRecoveryIsOk)
			    throw new Exception("The database exists but is read-only.");

            // This port change builds nothing further; marking the connection verified does not
            // depend on it.
            builder.Port = builder.Port + 1;

            _ConnectionVerified = true;
        }

        /// <summary>
        /// This method reports the current statistics (useful for debugging).
        /// </summary>
        public static void ReportStats()
        {
            long returnedLocal = Interlocked.Read(ref _TotalLocalConnectionStringsReturned);
            long returnedIneligible = Interlocked.Read(ref _TotalIneligibleConnectionStringsReturned);
            long redirected = Interlocked.Read(ref _TotalConnectionStringsRedirected);
            // total here is the eligible requests that were not redirected, so eligible adds up to
            // the eligible count again.
            long total = (Interlocked.Read(ref _TotalEligableConnectionStrings) - redirected);
            long eligible = redirected + total;
            long grandTotalForMain = eligible + returnedIneligible;
            long grandTotal = returnedLocal + grandTotalForMain;

            double redirect = 0;
            double elgb = 0;
            double mainc = 0;

            if (eligible > 0)
                redirect = (double)redirected / (double)eligible;

            if (grandTotalForMain > 0)
                elgb = (double)eligible / (double)grandTotalForMain;

            if (grandTotal > 0)
                mainc = (double)grandTotalForMain / (double)grandTotal;


            var text = new StringBuilder();

            text.AppendLine(string.Format("Connection String Report for {0}", Process.GetCurrentProcess().Id));
            text.AppendLine(string.Format("\t{0,12:N0} Total connection strings.", grandTotal));
            text.AppendLine(string.Format("\t{0,12:N0} {1,6:P0} For Main", grandTotalForMain, mainc));
            text.AppendLine(string.Format("\t{0,12:N0} {1,6:P0} Eligible for redirection", eligible, elgb));
            text.AppendLine(string.Format("\t{0,12:N0} {1,6:P0} Redirected", redirected, redirect));

            // This throws if no monitor exists yet; the timer catches that and traces it.
            var servers = _ServerMonitor.GetAllStates();

            if (servers.Length > 0)
            {
                text.AppendLine();
                text.AppendLine(string.Format("{0} replica servers exist. There statuses are:", servers.Length));

                foreach (var server in servers)
                {
                    text.AppendLine(string.Format("\t{0} - {1}", server.IPAddress.ToString(), server.ToStateText()));
                }
            }

            Trace.WriteLine(text.ToString());
        }

        public static System.Net.IPAddress[] GetAllClusteredServers()
        {
            // Throws if no monitor has been created yet.
            return _ServerMonitor.GetAllStates().Where(s => s.IsAvailable == true).Select(s => s.IPAddress).ToArray();
        }

        #endregion  -----------------------------------------------------------------------------------------------


        #region Utility Methods. ---------------------------------------------------------------------------------

        private static void ValidateCanGiveOutConnections()
        {
            // Checks are skipped entirely unless EnsureConnectionIsVerified has been called.
            if (_RequireConnectionVerification == false)
                return;

            if (_ConnectionVerified == false)
                throw new NotSupportedException("Connection strings cannot be determined yet because no connection has been verified.");
        }

        /// <summary>
        /// This callback is primarily responsible for fetching the latest state of the servers
        /// from the MainConnectionString.
        /// </summary>
        /// <param name="state">unused</param>
        private static void OnTimerTick(object state)
        {
            // Do't allow overlapping ticks.
            if (_TimerProcessing == true)
                return;

            _TimerProcessing = true;

            try
            {
                if (DynamicallyBuildConnectionString && !ProductSettings.Current.IsIsolated)
                {
                    ConnectPoint connectPoint = null;
                    try
                    {
                        // Failure to find a connect point is ignored so the current server stays
                        // in use until the next tick.
                        connectPoint = ConnectPointManager.GetPreferredConnectPoint("Database");
                    }
                    catch (Exception)
                    {
                    }

                    if (connectPoint != null)
                    {
                        // When the preferred connect point changes, the main connection string and
                        // monitor are replaced, and every later request goes to the new server.
                        if (_ConnectPoint == null || !connectPoint.ToString().Equals(_ConnectPoint.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            _ConnectPoint = connectPoint;
                            _MainConnectionString = BuildConnectionString(_ConnectPoint);
                            _ServerMonitor = new DatabaseServerMonitor(_MainConnectionString);
                        }
                    }
                }

                if (_ServerMonitor == null)
                    return;

                _ServerMonitor.Update();

                // Select a measurement to use.
                var available = _ServerMonitor.GetAllStates().Where(s => s.IsAvailable == true &&
                    s.LastMeasuredDelay < LagTolerance &&
                    s.LastUpdateUTC >= (DateTime.UtcNow - LagTolerance)).ToArray();

                if (available.Length < 1)
                    _ReplicaState = null;
                else if (available.Length == 1)
                    _ReplicaState = available.First();
                else
                {
                    // Should we pick a specific server?
                    if (!string.IsNullOrWhiteSpace(PreferredReadOnlyServer))
                    {
                        // Lets check if it exists as a valid option.
                        var preferredState = available.SingleOrDefault(s => s.IPAddress.ToString() == PreferredReadOnlyServer);
                        // SingleOrDefault throws if two states share the preferred address; that
                        // exception ends the tick, which then keeps the previous replica choice.
                        if (preferredState != null)
                            _ReplicaState = preferredState;
                        else
                            _ReplicaState = available.OrderBy(s => s.LastMeasuredDelay).First();
                    }
                    else
                    {
                        // Grab the smallest delay.
                        _ReplicaState = available.OrderBy(s => s.LastMeasuredDelay).First();
                    }
                }

                // Handle reporting.
                if (ReportStatistics && _NextReportDateUTC < DateTime.UtcNow)
                {
                    try
                    {
                        ReportStats();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("There was an error reporting the ConnectionStringManager statistics. " + ex.Message);
                    }

                    if (_ServerMonitor == null)
                    {
                        Trace.WriteLine("Warning the ConnectionStringManagers ServerMonitor is null.");
                    }

                    // Moves forward by a fixed step from the last due time, so after a long pause
                    // a few reports follow back to back.
                    _NextReportDateUTC = _NextReportDateUTC.Add(_ReportInterval);
                }
            }
            finally
            {
                _TimerProcessing = false;
            }
        }

        #endregion  -----------------------------------------------------------------------------------------------
    }
}
