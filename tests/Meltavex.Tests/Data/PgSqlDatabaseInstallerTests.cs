/*
 * Runs PgSqlDatabaseInstaller's update path against a scratch schema. A nested installer declares
 * two tables, one with an optional column. Update then runs on an empty schema, again at a higher
 * version, and again at an unchanged version. The checks read information_schema directly and use
 * the progress messages the installer raised to tell which branch Update took. Each test drops the
 * schema first, so neither relies on the other's leftovers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Meltavex.Common.Data;
using Meltavex.Common.Data.Helpers;
using PostgreSQL.Data.Helper;
using Xunit;

namespace Meltavex.Tests.Data
{
    [Collection("PostgreSQL")]
    public class PgSqlDatabaseInstallerTests
    {
        /// <summary>
        /// The installer, the column counts and the cleanup all use this name; the SQL literals in
        /// the test bodies spell out the same name and must stay in step with it.
        /// </summary>
        private const string Schema = "installer_test";

        /// <summary>
        /// Only UpdateTables does work; the other update steps are empty overrides. Update records
        /// the version given here, and withNote adds a nullable "note" column, which gives one
        /// schema change between versions.
        /// </summary>
        private class TestInstaller : PgSqlDatabaseInstaller
        {
            private readonly Version _version;
            private readonly bool _withNote;
            public readonly List<string> Messages = new List<string>();

            public TestInstaller(Version version, bool withNote)
            {
                _version = version;
                _withNote = withNote;
                // Subscribed in the constructor, so every message raised during a later Update is
                // captured.
                ProgressNotification += (s, e) => Messages.Add(e.Message);
            }

            protected override string SchemaName { get { return Schema; } }
            protected override string ConnectionString { get { return TestDatabase.ConnectionString; } }
            protected override Version Version { get { return _version; } }

            protected override void UpdateTables()
            {
                var settings = new PgSqlTableDefinition(Schema, "settings");
                settings.AddColumn("name", "citext", true, null, false);
                settings.AddColumn("value", "citext", false, null, true);
                CreateOrUpdateTableDefinition(settings);

                var studies = new PgSqlTableDefinition(Schema, "studies");
                studies.AddColumn("study_id", "serial", true, null, false);
                studies.AddColumn("study_uid", "citext", false, null, false);
                if (_withNote)
                    studies.AddColumn("note", "text", false, null, true);
                CreateOrUpdateTableDefinition(studies);
                // The index is created after the table definition, so the study_uid column exists
                // when it is built.
                CreateIndex(new IndexSqlHelper(Schema, true, "studies", "study_uid"));
            }

            protected override void UpdateTriggers() { }
            protected override void UpdateViews() { }
            protected override void UpdateFunctions() { }
            protected override void UpdateData() { }
        }

        private static object Scalar(string sql)
        {
            return PgSqlHelper.ExecuteScalar(TestDatabase.ConnectionString, CommandType.Text, sql);
        }

        private static long ColumnCount(string table, string column)
        {
            // COUNT(*) returns a PostgreSQL bigint, hence the cast to long; the result is 1 when
            // the column exists and 0 when it does not.
            return (long)Scalar(string.Format("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema = '{0}' AND table_name = '{1}' AND column_name = '{2}'", Schema, table, column));
        }

        [Fact]
        public void UpdateCreatesTheSchemaOnAnEmptyDatabaseAndAnUpgradeKeepsTheData()
        {
            TestDatabase.DropSchema(Schema);

            var first = new TestInstaller(new Version(1, 0, 0, 1), false);
            first.Update();

            Assert.Equal(1L, ColumnCount("studies", "study_uid"));
            Assert.Equal(0L, ColumnCount("studies", "note"));
            Assert.Equal(new Version(1, 0, 0, 1), first.GetDatabaseVersionOrDefault());
            // Besides the installer's own schema, Update leaves a "locks" table in the "site"
            // schema.
            Assert.Equal(1L, (long)Scalar("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'site' AND table_name = 'locks'"));
            // This row lets the upgrade below show that existing data survives a table change.
            PgSqlHelper.ExecuteNonQuery(TestDatabase.ConnectionString, CommandType.Text, "INSERT INTO installer_test.studies (study_uid) VALUES ('1.2.3')");

            var upgrade = new TestInstaller(new Version(1, 0, 0, 2), true);
            upgrade.Update();

            Assert.Equal(1L, ColumnCount("studies", "note"));
            Assert.Equal("1.2.3", Scalar("SELECT study_uid FROM installer_test.studies"));
            // An installer built with a null version still reads the stored version from the
            // database, which shows that the upgrade wrote 1.0.0.2.
            Assert.Equal(new Version(1, 0, 0, 2), new TestInstaller(null, true).GetDatabaseVersionOrDefault());
            Assert.Contains("Tables are up to date.", upgrade.Messages);
        }

        [Fact]
        public void UpdateOfAnUpToDateSchemaChangesNothing()
        {
            TestDatabase.DropSchema(Schema);
            new TestInstaller(new Version(1, 0, 0, 2), false).Update();

            var again = new TestInstaller(new Version(1, 0, 0, 2), true);
            // Same version as the stored one but with withNote set: Update reports the schema as
            // up to date and skips the tables, so the note column count stays 0.
            again.Update();

            Assert.Contains("The schema is already up to date.", again.Messages);
            Assert.Equal(0L, ColumnCount("studies", "note"));
        }
    }
}
