/*
 * Serializable holder for one replication connection's process ID, client address, sender state
 * and WAL locations, as strings.
 */
using System;
using System.Net;

namespace Meltavex.Data.PostgreSQL
{
    [Serializable]
    public class PgStatReplicationInfo
    {
        public int ProcessID { get; set; }
        public IPAddress IPAddress { get; set; }
        public string WalSenderState { get; set; }
        public string SentLocation { get; set; }
        public string WriteLocation { get; set; }
        public string FlushLocation { get; set; }
        public string ReplayLocation { get; set; }
    }
}
