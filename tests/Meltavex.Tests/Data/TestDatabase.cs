using System;
using Meltavex.Common.Data.Helpers;
using Xunit;

namespace Meltavex.Tests.Data
{
    /// <summary>
    /// The PostgreSQL database the tests use (.ci/run creates it); MELTAVEX_TEST_PGSQL points them
    /// at another one.
    /// </summary>
    internal static class TestDatabase
    {
        public static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("MELTAVEX_TEST_PGSQL")
            ?? "Host=127.0.0.1;Port=5432;Database=meltavex_test;User Id=meltavex_test;Password=meltavex_test;Unicode=True";

        public static void DropSchema(string schema)
        {
            PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text, "DROP SCHEMA IF EXISTS " + schema + " CASCADE");
        }
    }

    [CollectionDefinition("PostgreSQL")]
    public class PostgreSqlCollection
    {
    }
}
