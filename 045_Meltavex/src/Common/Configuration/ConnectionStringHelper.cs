using System.Data.Common;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Tells the database engine a connection string is written for.
    /// </summary>
    public static class ConnectionStringHelper
    {
        /// <summary>
        /// A PostgreSQL connection string names its server by "Host" and "Port"; a SQL Server one
        /// uses "Data Source" or "Server" with the port after a comma.
        /// </summary>
        public static bool IsPostgreSQL(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            return builder.ContainsKey("Host") || builder.ContainsKey("Port");
        }
    }
}
