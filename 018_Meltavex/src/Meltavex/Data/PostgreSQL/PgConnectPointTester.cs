using System.Data.Common;
using Meltavex.Common.Configuration;
using Devart.Data.PostgreSql;

namespace Meltavex.Data.PostgreSQL
{
    /// <summary>
    /// This type is a tester that verifies a connection point properly 
    /// points to a valid database.
    /// </summary>
    public class PgConnectPointTester : IConnectPointTester
    {
        /// <summary>
        /// This property exposes the connection string associated with the last test performed.
        /// </summary>
        /// <remarks>Null is returned if no testing has been performed.</remarks>
        public string ConnectionString
        {
            get;
            private set;
        }

        /// <summary>
        /// This method tests if the provided connect point is valid.
        /// Having a valid connect point means that a connection could be established
        /// to the database and that the database is indeed the database we expect.
        /// </summary>
        /// <param name="connectPoint">The connect point representing the database to test.</param>
        public void Test(Meltavex.Common.Remoting.ConnectPoint connectPoint)
        {
            // Build the connection string before attempting to test it.
            ConnectionString = ConnectionStringManager.BuildConnectionString(connectPoint);

            // Host, port and user are set again over the built string so the test always targets
            // this connect point as the current OS user in lower case.
            var csb = new PgSqlConnectionStringBuilder(ConnectionString);
            csb.Host = connectPoint.Address;
            csb.Port = connectPoint.Port;
            // The user id comes from the OS login name, in lower case, the same as in the default
            // connection string format.
            csb.UserId = System.Environment.UserName.ToLower();

            using (var connection = new PgSqlConnection(csb.ConnectionString))
            {
                // Opening the connection throws if the server is unreachable, and that exception
                // is how the test reports failure.
                connection.Open();

                // We don't want to use a read only connect point.
                using (var command = new PgSqlCommand("SELECT pg_is_in_recovery()", connection))
                {
                    // pg_is_in_recovery() is true on a standby replica; such a server is rejected
                    // because the main connection has to be able to write.
                    var isInReadOnlyMode = bool.Parse(command.ExecuteScalar().ToString());
                    if (isInReadOnlyMode)
			    throw new System.Exception("The database exists but is read-only.");
                }
            }
        }
    }
}
