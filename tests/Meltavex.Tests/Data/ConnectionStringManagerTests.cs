/*
 * Runs the static ConnectionStringManager against the test database. With no streaming replica
 * configured, both main-string calls return the configured string and replica requests fail. Main
 * strings are also refused between EnsureConnectionIsVerified and ValidateConnections. The
 * "PostgreSQL" collection keeps xUnit from running these tests in parallel with the others that
 * change the same static settings.
 */
using System;
using Meltavex.Common.Configuration;
using Meltavex.Data.PostgreSQL;
using Xunit;

namespace Meltavex.Tests.Data
{
    [Collection("PostgreSQL")]
    public class ConnectionStringManagerTests
    {
        /// <summary>
        /// Runs once before the first test, so every test sees the test database as the product's
        /// connection string.
        /// </summary>
        static ConnectionStringManagerTests()
        {
            ProductSettings.OverrideConnectionString(TestDatabase.ConnectionString);
        }

        [Fact]
        public void WritesAndReadsWithNoStreamingReplicaGetTheMainString()
        {
            // Sends every read to the backup server, yet the asserts expect the main string, since
            // no replica exists. The setting is static, so finally resets it to keep it out of
            // later tests.
            ConnectionStringManager.PercentOfQueriesToRunOnBackupServer = 100;
            try
            {
                Assert.Equal(TestDatabase.ConnectionString, ConnectionStringManager.GetMainConnectionString(true));
                Assert.Equal(TestDatabase.ConnectionString, ConnectionStringManager.GetMainConnectionString(false));

                string replica;
                Assert.False(ConnectionStringManager.TryGetConnectionStringForReplica(TimeSpan.FromSeconds(1), out replica));
                Assert.Throws<NotSupportedException>(() => ConnectionStringManager.GetConnectionStringForReplica(TimeSpan.FromSeconds(1)));
            }
            finally
            {
                ConnectionStringManager.PercentOfQueriesToRunOnBackupServer = 0;
            }
        }

        [Fact]
        public void StringsAreRefusedUntilTheWritableMainServerIsVerified()
        {
            // Once this is called, the main string is refused with NotSupportedException until
            // ValidateConnections has checked the server.
            ConnectionStringManager.EnsureConnectionIsVerified();
            Assert.Throws<NotSupportedException>(() => ConnectionStringManager.GetMainConnectionString(true));

            ConnectionStringManager.ValidateConnections();

            Assert.Equal(TestDatabase.ConnectionString, ConnectionStringManager.GetMainConnectionString(true));
        }
    }
}
