/*
 * Tracks the replication lag of PostgreSQL streaming replicas. Each call to Update asks the master
 * for the addresses of replicas that are currently streaming. It creates a ServerState the first
 * time each address is seen, then has every listed replica measure its own lag. Replicas that drop
 * out of the master's list are marked unavailable but never removed. GetAllStates gives readers on
 * other threads a snapshot of the states, under a reader-writer lock. It returns an empty array
 * until one Update has finished without error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Devart.Data.PostgreSql;

namespace Meltavex.Data.PostgreSQL
{
    public class DatabaseServerMonitor
    {
        /// <summary>
        /// Only rows of pg_stat_replication whose state equals this value count as replicating
        /// servers.
        /// </summary>
        const string _WalStateStreaming = "streaming";
        readonly string _masterConnectionString;
        /// <summary>
        /// Set to true only at the end of an Update that raised no exception, and never reset, so
        /// earlier readers see no states rather than a partial list.
        /// </summary>
        bool _serverStateDataIsReady;
        /// <summary>
        /// Guards _serverStates between the write in Update and the reads in GetAllStates on other
        /// threads.
        /// </summary>
        readonly ReaderWriterLockSlim _serverStatesLocker = new ReaderWriterLockSlim();
        readonly Dictionary<IPAddress, ServerState> _serverStates = new Dictionary<IPAddress, ServerState>();
        /// <summary>
        /// Allows only one Update at a time. Update is the only writer, so inside it the dictionary
        /// can be read (ContainsKey, indexer, Keys) without taking the read lock.
        /// </summary>
        readonly object _updateLocker = new object();

        public DatabaseServerMonitor(string masterConnectionString)
        {
            _masterConnectionString = masterConnectionString;
        }

        /// <summary>
        /// Runs one polling round. If the query to the master fails, the whole round is skipped,
        /// and the states from the previous round stay as they were.
        /// </summary>
        public void Update()
        {
            lock (_updateLocker)
            {
                try
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();
                    var replicatingServers = GetReplicatingServers();
                    foreach (var replicatingServer in replicatingServers)
                    {
                        ServerState serverState;
                        // The write lock is needed only when a new address is added. The
                        // ServerState is built inside it, so a reader never sees a half-added
                        // entry.
                        if (!_serverStates.ContainsKey(replicatingServer))
                        {
                            _serverStatesLocker.EnterWriteLock();
                            try
                            {
                                serverState = new ServerState(replicatingServer, _masterConnectionString);
                                _serverStates.Add(replicatingServer, serverState);
                            }
                            finally
                            {
                                _serverStatesLocker.ExitWriteLock();                                
                            }
                        }
                        else
                            serverState = _serverStates[replicatingServer];

                        // Replicas are queried one after another on this thread, so the time for a
                        // round grows with the number of replicas.
                        serverState.UpdateState();
                    }

                    // Lazy query that runs while the loop below enumerates it. The loop only
                    // changes the ServerState objects and not the dictionary, so enumerating Keys
                    // stays valid.
                    var unavailableServers = from serverState in _serverStates.Keys
                                             where !replicatingServers.Contains(serverState)
                                             select serverState;
                    foreach (var unavailableServer in unavailableServers)
                    {
                        var serverState = _serverStates[unavailableServer];
                        // Only a change from available to unavailable is logged and applied, so a
                        // replica that stays missing does not log again every round.
                        if (serverState.IsAvailable)
                        {
                            Trace.WriteLine(string.Format("A server {0} that was available isn't available any longer.", unavailableServer));
                            serverState.UpdateStateAsUnavailable();
                        }
                    }

                    stopwatch.Stop();

                    // Logs only slow rounds, for example a round of 1.35 s is traced as "1.35
                    // seconds".
                    if (stopwatch.Elapsed.TotalSeconds > 1)
                        Trace.WriteLine(string.Format("DatabaseServerMonitor.Update() took {0:N2} seconds.", stopwatch.Elapsed.TotalSeconds));

                    _serverStateDataIsReady = true;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("There was an error updating the state information of the database servers. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a new array, but the ServerState objects in it are the same live instances that
        /// later Update calls keep changing.
        /// </summary>
        public ServerState[] GetAllStates()
        {
            if (!_serverStateDataIsReady)
                return new ServerState[0];

            _serverStatesLocker.EnterReadLock();
            try
            {
                return _serverStates.Values.ToArray();
            }
            finally
            {
                _serverStatesLocker.ExitReadLock();
            }
        }

        /// <summary>
        /// Opens a new connection to the master for each call and returns each distinct streaming
        /// client address that parses as an IP address.
        /// </summary>
        IPAddress[] GetReplicatingServers()
        {
            var replicatingServers = new List<IPAddress>();

            using (var c = new PgSqlConnection(_masterConnectionString))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT client_addr FROM pg_stat_replication WHERE state = '" + _WalStateStreaming + "'";
                    cmd.CommandType = CommandType.Text;

                    using (var dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            try
                            {
                                // Null or blank addresses are skipped.
                                var ipAddress = dr.IsDBNull(0) ? null : dr.GetString(0);
                                if (string.IsNullOrWhiteSpace(ipAddress))
                                    continue;

                                if (ipAddress.Contains('/'))
                                    ipAddress = ipAddress.Substring(0, ipAddress.IndexOf('/'));

                                IPAddress parsedIpAddress;
                                if (IPAddress.TryParse(ipAddress, out parsedIpAddress))
                                    replicatingServers.Add(parsedIpAddress);
                                else
                                    Trace.WriteLine(string.Format("Ignoring replication state for {0} because is not recognized as a valid IP Address.", ipAddress));
                            }
                            catch (Exception ex)
                            {
                                // A bad row is logged and skipped, so the other rows are still
                                // read.
                                Trace.WriteLine("Error reading addresses pg_stat_replication data. " + ex.Message);
                            }
                        }
                    }
                }
            }

            return replicatingServers.ToArray();
        }

        /// <summary>
        /// Availability and lag history for one replica, updated by the monitor and read through
        /// lock-guarded properties.
        /// </summary>
        public class ServerState
        {
            public readonly string ConnectionString;
            public readonly IPAddress IPAddress;
            public readonly bool IsMaster;

            readonly object _fieldLocker = new object();

            TimeSpan? _minimumMeasuredLag;
            TimeSpan? _maximumMeasuredLag;

            /// <summary>
            /// Stays at MaxValue until the first successful measurement.
            /// </summary>
            TimeSpan _lastMeasuredDelay = TimeSpan.MaxValue;
            DateTime _lastUpdateUTC = DateTime.MinValue;

            internal ServerState(IPAddress ipAddress, string masterConnectionString)
            {
                // Builds the replica's connection string from the master's, with only the host
                // replaced by the replica's address.
                var connectionString = new PgSqlConnectionStringBuilder(masterConnectionString) { Host = ipAddress.ToString() };
                ConnectionString = connectionString.ConnectionString;
                IPAddress = ipAddress;
                IsMaster = false;
            }

            public bool IsAvailable { get; private set; }
            public TimeSpan LastMeasuredDelay { get { lock (_fieldLocker) return _lastMeasuredDelay; } }
            public DateTime LastUpdateUTC { get { lock (_fieldLocker) return _lastUpdateUTC; } }
            public TimeSpan? MinimumMeasuredLag { get { lock (_fieldLocker) return _minimumMeasuredLag; } }
            public TimeSpan? MaximumMeasuredLag { get { lock (_fieldLocker) return _maximumMeasuredLag; } }

            internal void UpdateStateAsUnavailable()
            {
                lock (_fieldLocker)
                    IsAvailable = false;
            }

            void UpdateStateAsAvailable(TimeSpan measuredDelay)
            {
                lock (_fieldLocker)
                {
                    IsAvailable = true;
                    _lastMeasuredDelay = measuredDelay;
                    _lastUpdateUTC = DateTime.UtcNow;

                    // Min and max cover the whole life of the object and are never reset. For
                    // example, delays of 0.5 s, 2 s and 1 s leave a minimum of 0.5 s and a maximum
                    // of 2 s.
                    if (!_maximumMeasuredLag.HasValue || _maximumMeasuredLag.Value < measuredDelay)
                        _maximumMeasuredLag = measuredDelay;

                    if (!_minimumMeasuredLag.HasValue || _minimumMeasuredLag.Value > measuredDelay)
                        _minimumMeasuredLag = measuredDelay;
                }
            }

            /// <summary>
            /// Connects straight to the replica and asks for its own replay lag in seconds. Success
            /// records the lag and marks the replica available. Any connection or query failure
            /// marks it unavailable.
            /// </summary>
            public void UpdateState()
            {
                try
                {
                    using (var c = new PgSqlConnection(ConnectionString))
                    {
                        c.Open();
                        using (var cmd = c.CreateCommand())
                        {
                            // Lag is 0 when all received WAL has been replayed. Otherwise it is
                            // the seconds between now and the last replayed transaction's
                            // timestamp.
                            cmd.CommandText = "SELECT\r\nCASE WHEN pg_last_xlog_receive_location() = pg_last_xlog_replay_location() \r\nTHEN 0\r\nELSE EXTRACT (EPOCH FROM now() - pg_last_xact_replay_timestamp()) END AS log_delay;";
                            cmd.CommandType = CommandType.Text;

                            var secondsOfLag = cmd.ExecuteScalar();
                            double formattedSecondsOfLag = 0;
                            try
                            {
                                // The unboxing cast succeeds only if the scalar is a boxed double.
                                formattedSecondsOfLag = (double)(secondsOfLag);
                            }
                            catch (Exception)
                            {
                                Trace.WriteLine(string.Format("The seconds of lag result should be a double, but instead it is a {0}", secondsOfLag.GetType().Name));
                                // Returning here leaves availability and history exactly as they
                                // were before this call.
                                return;
                            }

                            UpdateStateAsAvailable(TimeSpan.FromSeconds(formattedSecondsOfLag));
                        }
                    }
                }
                catch (Exception ex)
                {
                    UpdateStateAsUnavailable();
                    
                    Trace.WriteLine(string.Format("Unable to determine replica lag for {0}. Error: {1}", IPAddress, ex.Message));
                    return;
                }
            }

            /// <summary>
            /// Until a first measurement exists, both min and max are null and a fixed message is
            /// returned.
            /// </summary>
            public string ToStateText()
            {
                if (!MinimumMeasuredLag.HasValue || !MaximumMeasuredLag.HasValue)
                    return "No state information is available.";

                // Fixed-width columns keep lines for several servers aligned. The lags are shown
                // in whole milliseconds, and the update time is converted from UTC to local time.
                return string.Format("Available: {0,-9}Min Lag: {1,8:N0} ms\tMax Lag: {2,10:N0} ms\t Updated at {3:T}",
                    IsAvailable, MinimumMeasuredLag.Value.TotalMilliseconds, MaximumMeasuredLag.Value.TotalMilliseconds, LastUpdateUTC.ToLocalTime());
            }
        }
    }
}
