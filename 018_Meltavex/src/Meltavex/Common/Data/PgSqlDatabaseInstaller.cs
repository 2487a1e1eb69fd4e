using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Devart.Data.PostgreSql;
using Meltavex.Common.Data.Helpers;
using Meltavex.Data.SiteManagement;
using Meltavex.Utilities;

namespace Meltavex.Common.Data
{
    /// <summary>
    /// Derives from MarshalByRefObject so an instance can be used through a remoting proxy from
    /// another application domain. The abstract members hold the schema-specific work that Update()
    /// runs in sequence.
    /// </summary>
    public abstract class PgSqlDatabaseInstaller : MarshalByRefObject
    {
        /// <summary>
        /// Key of the row in the schema's settings table whose value holds the installed version
        /// string. The DatabaseVersion getter reads it and its setter writes it.
        /// </summary>
        internal const string ProductVersionSettingName = "Product Version";

        protected abstract string SchemaName { get; }
        protected abstract string ConnectionString { get; }
        protected abstract Version Version { get; }
        protected abstract void UpdateTables();
        protected abstract void UpdateTriggers();
        protected abstract void UpdateViews();
        protected abstract void UpdateFunctions();
        protected abstract void UpdateData();

        public event EventHandler<ProgressionEventArgs2> ProgressNotification;
        /// <summary>
        /// Raises ProgressNotification with the message, and drops the message when nothing is
        /// subscribed. It is virtual, so a derived class can redirect or log messages.
        /// </summary>
        protected virtual void Notify(string message)
        {
            if (ProgressNotification != null)
            {
                ProgressNotification(this, new ProgressionEventArgs2(message));
            }
        }

        public PgSqlDatabaseInstaller()
        {

        }

        /// <summary>
        /// When true, every statement run through this class's own ExecuteNonQuery/ExecuteScalar is
        /// echoed through Notify before it runs. Calls made directly through PgSqlHelper are not
        /// echoed.
        /// </summary>
        public bool DebugMode { get; set; }

        /// <summary>
        /// Cache for the getter. It stays null until a read succeeds, so a missing row or missing
        /// table is queried again on every access.
        /// </summary>
        private Version _databaseVersion;
        /// <summary>
        /// Installed schema version. It is null when there is no settings row, when the value is
        /// NULL, or when the query throws a PgSqlException (for example when the settings table
        /// does not exist yet).
        /// </summary>
        protected Version DatabaseVersion
        {
            get
            {
                if (_databaseVersion == null)
                {
                    try
                    {
                        var versionString = PgSqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text,
                            string.Format("SELECT value FROM {0}.settings WHERE name = '{1}'", SchemaName, ProductVersionSettingName));

                        if (versionString != null && versionString != DBNull.Value)
                        {
                            // new Version throws for text that is not a version string, and that
                            // exception is not caught here.
                            _databaseVersion = new Version((string)versionString);
                        }
                    }
                    catch (PgSqlException)
                    {
                    }
                }

                return _databaseVersion;
            }
            private set
            {
                var versionString = PgSqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text,
                    String.Format("SELECT COALESCE(value, '1.0.0.0') FROM {0}.settings WHERE name = '{1}'",
                    SchemaName, ProductVersionSettingName));

                if (versionString == null || versionString == DBNull.Value)
                {
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                                String.Format("INSERT INTO {0}.settings (name, value) Values ('{1}','{2}')", SchemaName, ProductVersionSettingName, Version));

                    Notify(String.Format("The setting \"{0}\" has been initialized to {1}", ProductVersionSettingName, Version));

                    return;
                }

                var currentVersion = new Version((string)versionString);

                if (Version > currentVersion)
                {
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                                    String.Format("UPDATE {0}.settings SET value = '{1}' WHERE name = '{2}'", SchemaName, Version, ProductVersionSettingName));

                    Notify(String.Format("The setting \"{0}\" has been set to {1}", ProductVersionSettingName, Version));
                }

            }
        }

        public Version GetDatabaseVersionOrDefault()
        {
            return GetDatabaseVersionOrDefault(new Version(0, 0, 0, 0));
        }

        public Version GetDatabaseVersionOrDefault(Version defaultVersion)
        {
            if (DatabaseVersion == null)
            {
                return defaultVersion;
            }

            return DatabaseVersion;
        }

        /// <summary>
        /// When true, Update runs every step even if the stored version already equals or exceeds
        /// the target.
        /// </summary>
        protected bool SkipVersionCheck { get; set; }

        /// <summary>
        /// Row-count threshold used by CreateIndex. A non-unique index on a table estimated above
        /// this many rows is deferred to a post-install task instead of being built during Update.
        /// </summary>
        private int _createIndexNowMaxAllowedRows = 50000;
        protected int CreateIndexNowMaxAllowedRows { 
            get 
            {
                return _createIndexNowMaxAllowedRows;
            } 
            set 
            {
                _createIndexNowMaxAllowedRows = value;
            } 
        }

        public void Update()
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new InvalidOperationException("An Install cannot be performed because the Connection String does not have a value.");
            }

            if (string.IsNullOrEmpty(SchemaName))
            {
                throw new InvalidOperationException("An Install cannot be performed because the database does not have a name.");
            }

            if (Version == null)
            {
                throw new NotSupportedException("An Install cannot be performed because Version is null.");
            }


            var connectionStringBuilder = new PgSqlConnectionStringBuilder(ConnectionString);
            // A standby server is read-only and receives schema changes through replication, so
            // nothing is attempted there and Update returns after one message.
            if (GetInStandBy())
            {
                Notify("The database is in recovery mode and will be updated via database replication.");
                return;
            }

            object schemaExists = null;
            {
                // The pg_namespace lookup returns the name when the schema exists and null
                // otherwise, so CREATE schema runs only on the first install.
                schemaExists = PgSqlHelper.ExecuteScalar(connectionStringBuilder.ConnectionString, System.Data.CommandType.Text,
                    string.Format("SELECT nspname FROM pg_namespace WHERE nspname = '{0}'", SchemaName));

                if (schemaExists == null || schemaExists == DBNull.Value)
                {
                    PgSqlHelper.ExecuteNonQuery(connectionStringBuilder.ConnectionString, System.Data.CommandType.Text,
                        string.Format("CREATE schema {0}", SchemaName));

                    Notify(string.Format("Schema {0} created", SchemaName));
                }
            }

            if (!SkipVersionCheck && Version != null && Version.Revision != 0 && DatabaseVersion != null)
            {
                if (Version <= DatabaseVersion)
                {
                    Notify("The schema is already up to date.");
                    return;
                }
            }

            if (DatabaseVersion != null)
            {
                Notify(String.Format("The starting version of the {0} schema is {1}", SchemaName, DatabaseVersion));
            }

            {
                // pg_catalog.pg_extension exists only on servers with the extension mechanism.
                // COUNT(*) comes back as bigint, hence the long cast. Each CREATE EXTENSION IF NOT
                // EXISTS does nothing when the extension is already installed.
                var extensionInstalled = PgSqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text,
                    "SELECT COUNT(*) from pg_tables WHERE schemaname = 'pg_catalog' AND tablename = 'pg_extension'");
                
                if ((long)extensionInstalled > 0)
                {
                    //All extensions are installed in public schema, there are legacy migration scripts that get confused if we install extensions into the db schema first.
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS citext SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS \"uuid-ossp\" SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS tsearch2 SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS pg_trgm SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS btree_gin SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS btree_gist SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS dblink SCHEMA public");
                    PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
                        "CREATE EXTENSION IF NOT EXISTS fuzzystrmatch SCHEMA public");
                }
            }

            // Blocks for as long as a public.migration table exists, polling once a minute with no
            // time limit.
            while (this.GetIsMigrating())
            {
                this.Notify("Waiting for migration to finish...");
                System.Threading.Thread.Sleep(TimeSpan.FromMinutes(1));
            }

            // BeginUpdate and UpdateComplete bracket the steps. The finally block reports success
            // only when every step, the version write and the grants have finished. Otherwise it
            // reports failure and still lets the exception propagate.
            var siteManagement = new Meltavex.Data.SiteManagement.SiteManagementHelper(ConnectionString);
            siteManagement.BeginUpdate();
            bool updateSuccesful = false;
            try
            {
                // The steps run in a fixed order: tables before the triggers and views that use
                // them, the shared public.utcnow() before schema functions, and data last. The
                // version row is written only after UpdateData, so a failure leaves the old
                // version and the next run repeats all steps.
                UpdateTables();
                Notify("Tables are up to date.");
                UpdateTriggers();
                Notify("Triggers are up to date.");
                UpdateViews();
                Notify("Views are up to date.");
                UpdatePublicFunctions();
                UpdateFunctions();
                Notify("Functions are up to date.");
                UpdateData();
                Notify("Data is up to date.");

                if (Version != null)
                {
                    DatabaseVersion = Version;
                }

                UpdatePermissions();
                updateSuccesful = true;
            }
            finally {
                siteManagement.UpdateComplete(updateSuccesful);
            }
        }

        void UpdatePermissions()
        {
            // The grants apply only when a non-superuser meltavex role exists. Default privileges
            // cover tables that are created later in the schema.
            if (((long)ExecuteScalar("SELECT COUNT(*) FROM pg_roles WHERE rolname = 'meltavex' AND rolsuper = false")) > 0)
            {
                ExecuteNonQuery(string.Format("GRANT USAGE ON SCHEMA {0} to meltavex;", SchemaName));
                ExecuteNonQuery(string.Format("GRANT SELECT ON ALL TABLES IN SCHEMA {0} TO meltavex;", SchemaName));
                ExecuteNonQuery(string.Format("ALTER DEFAULT PRIVILEGES IN SCHEMA {0} GRANT SELECT ON TABLES TO meltavex;", SchemaName));
            }
        }

        /// <summary>
        /// CREATE OR REPLACE lets this run again on every update. The function returns the current
        /// UTC wall-clock time as a timestamp without time zone. It lives in public and runs before
        /// UpdateFunctions, so functions created there can call it.
        /// </summary>
        void UpdatePublicFunctions()
        {
            ExecuteNonQuery(
@"CREATE OR REPLACE FUNCTION public.utcnow() RETURNS timestamp AS
$BODY$
DECLARE v_out timestamp;
BEGIN
	SELECT timezone('UTC'::text, now()) INTO v_out;
	RETURN v_out;
END;
$BODY$
  LANGUAGE plpgsql VOLATILE");
        }

        /// <summary>
        /// Creates the table when it is absent. Otherwise it adds each missing column and, for a
        /// serial-type column, makes sure a backing sequence and a default exist. In both cases it
        /// then passes the reindexing flag to site management when the definition sets one.
        /// </summary>
        protected void CreateOrUpdateTableDefinition(PostgreSQL.Data.Helper.PgSqlTableDefinition table)
        {
            if((long)ExecuteScalar(table.GetObjectCountSql()) == 0)
            {
                ExecuteNonQuery(table.GetCreateTableSql());
            }
            else
            {
                PostgreSQL.Data.Helper.PgSqlColumnDefinition serialColumn = null;

                // If several columns are serial, smallserial or bigserial, only the last one in
                // Columns gets its sequence checked.
                foreach (PostgreSQL.Data.Helper.PgSqlColumnDefinition column in table.Columns)
                {
                    if (column.DbTypeName.Equals("serial", StringComparison.InvariantCultureIgnoreCase))
                    {
                        serialColumn = column;
                    }
                    else if (column.DbTypeName.Equals("bigserial", StringComparison.InvariantCultureIgnoreCase))
                    {
                        serialColumn = column;
                    }
                    else if (column.DbTypeName.Equals("smallserial", StringComparison.InvariantCultureIgnoreCase))
                    {
                        serialColumn = column;
                    }


                    if ((long)ExecuteScalar(column.GetObjectCountSql()) == 0)
                    {
                        ExecuteNonQuery(column.GetAlterTableSql());
                    }
                }

                if (serialColumn != null)
                {
                    // Uses PostgreSQL's own naming for serial sequences, table_column_seq, so a
                    // sequence made by the original CREATE TABLE is found rather than created
                    // again.
                    var sequenceName = string.Format("{0}_{1}_seq", serialColumn.Table, serialColumn.Column);

                    if ((long)ExecuteScalar(
                        string.Format(
                        "SELECT COUNT(*) FROM INFORMATION_SCHEMA.SEQUENCES WHERE SEQUENCE_SCHEMA = '{0}' AND SEQUENCE_NAME = '{1}'",
                            serialColumn.Schema, sequenceName)) == 0)
                    {
                        // The sequence starts one past the current maximum so that new rows do not
                        // collide with existing keys. Example: ids up to 41 give START 42; an
                        // empty table gives COALESCE 0 and START 1.
                        object maxIndexValue = ExecuteScalar(string.Format("SELECT COALESCE(max({2}),0) FROM {0}.{1}",
                            serialColumn.Schema, serialColumn.Table, serialColumn.Column));

                        long startWith = 0;

                        // max() returns int for an integer column and bigint for bigserial. The
                        // boxed value has to be unboxed to its exact type before it can widen to
                        // long.
                        if (maxIndexValue.GetType() == typeof(int))
                            startWith = (int)maxIndexValue;
                        else
                            startWith = (long)maxIndexValue;

                        startWith++;

                        ExecuteNonQuery(string.Format("CREATE SEQUENCE {0}.{1} INCREMENT 1 START {2} CACHE 1;", serialColumn.Schema, sequenceName,startWith));
                    }

                    var serialDefault = ExecuteScalar(string.Format("SELECT column_default FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = '{0}' AND TABLE_NAME = '{1}' AND COLUMN_NAME = '{2}'",
                        serialColumn.Schema, serialColumn.Table, serialColumn.Column));

                    // Sets the nextval default only when the column has none; an existing default,
                    // whatever it is, is left alone.
                    if (serialDefault == null || serialDefault == DBNull.Value || string.IsNullOrWhiteSpace(serialDefault.ToString()))
                    {
                        ExecuteNonQuery(string.Format("ALTER TABLE {0}.{1} ALTER COLUMN {2} SET DEFAULT nextval('{0}.{3}'::regclass);", serialColumn.Schema, serialColumn.Table, serialColumn.Column, sequenceName));
                    }

                }
            }

            // RequiresFrequentReindexing is nullable. Any value, true or false, is handed to site
            // management, while null skips the call.
            if (table.RequiresFrequentReindexing.HasValue)
            {
                var siteManDb = new SiteManagementHelper(this.ConnectionString);
                siteManDb.ConfigureFrequentReindexForTable(table);
            }

        }

        /// <summary>
        /// Keeps a foreign key in line with its definition. A missing key is created. A key that is
        /// present but whose ON UPDATE/ON DELETE actions differ is dropped with CASCADE and
        /// recreated. An exact match is left as it is.
        /// </summary>
        protected void CreateForeignKey(ForeignKeySqlHelper fkHelper)
        {
            var exists = (long)this.ExecuteScalar(fkHelper.GetObjectCountSql()) != 0;
            var exactMatch = exists && (long)this.ExecuteScalar(fkHelper.GetObjectCountExactMatchSql()) != 0;

            if (exists && !exactMatch)
            {
                this.ExecuteScalar(fkHelper.GetObjectDeleteSql());
                exists = false;
            }

            if (!exists)
            {
                ExecuteNonQuery(fkHelper.ToSql());
            }
        }

        protected void CreateIndex(IndexSqlHelper indexHelper)
        {

            // The query returns a boolean, which is unboxed directly. A match on either Name or
            // OldName counts as existing.
            if ((bool)ExecuteScalar(indexHelper.GetObjectExistsSql()))
            {
                return;
            }

            // A non-unique index on a table with more estimated rows than
            // CreateIndexNowMaxAllowedRows is deferred. Example: 120000 estimated rows against the
            // default 50000 queues the index, while 3000 rows builds it now. Unique indexes are
            // always built immediately.
            if (!indexHelper.Unique && CreateIndexNowMaxAllowedRows < GetEstimatedRowCount(indexHelper.Table) )
            {
                // This changes the helper itself, so later ToSql calls on the same instance also
                // emit CONCURRENTLY. The queued task's test is true while the index is still
                // missing.
                indexHelper.UseConcurrentOption = true;
                CreatePostInstallTask(indexHelper.GetObjectDoesNotExistSql(),indexHelper.ToSql());
                return;
            }

            ExecuteNonQuery(indexHelper.ToSql());
        }

        /// <summary>
        /// Counts matches on Name or OldName, then drops by Name with CASCADE, which also removes
        /// objects that depend on the index.
        /// </summary>
        protected void DeleteIndex(IndexSqlHelper indexHelper)
        {
            if ((long)ExecuteScalar(indexHelper.GetObjectCountSql()) != 0)
            {
                ExecuteNonQuery(
                    string.Format("DROP INDEX {0}.{1} CASCADE", indexHelper.Schema, indexHelper.Name));
            }
        }

        /// <summary>
        /// Runs the SQL of every embedded resource whose name contains ".&lt;schema&gt;." and ends
        /// with ".function" (the suffix check ignores case). Example: the resource
        /// "X.sales.get_total.function" matches when SchemaName is "sales". Blank files are
        /// skipped. Each file runs as one command, in the order the assembly lists them.
        /// </summary>
        protected void UpdateFunctionsFromEmbeddedResources()
        {
            // GetType() returns the runtime, derived type, so resources come from the subclass's
            // assembly and not from this base class's.
            var currentAssembly = Assembly.GetAssembly(this.GetType());
            var resources = currentAssembly.GetManifestResourceNames();

            var schemaPattern = string.Format(".{0}.", SchemaName);

            var functions = resources.Where(f => f.Contains(schemaPattern) && f.EndsWith(".function", StringComparison.InvariantCultureIgnoreCase)).ToArray();

            foreach (var function in functions)
            {
                string source = null;
                using (Stream stream = currentAssembly.GetManifestResourceStream(function))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 256))
                {
                    source = reader.ReadToEnd();
                }
                if (!string.IsNullOrWhiteSpace(source))
                    ExecuteNonQuery(source.ToString());
            }
        }

        /// <summary>
        /// Reads the full signatures first, then drops each one over a separate connection.
        /// Including the identity arguments, e.g. sales.total(integer, date), lets each overload be
        /// dropped on its own. Trigger functions are excluded, so existing triggers keep their
        /// functions. Without CASCADE, PostgreSQL refuses to drop a function that another object
        /// still depends on, and the exception propagates.
        /// </summary>
        protected void DropExistingFunctions()
        {
            List<string> functionNames = new List<string>();

            using (PgSqlConnection connection = new PgSqlConnection(ConnectionString))
            {
                connection.Open();

                var sql = string.Format(
@"SELECT n.nspname || '.' || p.proname || '(' || pg_catalog.pg_get_function_identity_arguments(p.oid) || ')'
FROM   pg_catalog.pg_proc p
LEFT   JOIN pg_catalog.pg_namespace n ON n.oid = p.pronamespace
WHERE  n.nspname in ('{0}') and prorettype != 'trigger'::regtype", SchemaName);

                using (PgSqlCommand command = new PgSqlCommand(sql, connection))
                {
                    using (PgSqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            functionNames.Add(reader.GetString(0));
                        }
                    }
                }
            }

            var sqlTemplate = "DROP FUNCTION {0};";

            foreach (var funcName in functionNames)
            {
                ExecuteNonQuery(string.Format(sqlTemplate, funcName));
            }
        }
        /// <summary>
        /// Collects schema-qualified view names, then drops each with IF EXISTS and CASCADE. A view
        /// already removed by CASCADE as a dependent of another view turns its own later DROP into
        /// a no-op rather than an error.
        /// </summary>
        protected void DropExistingViews()
        {
            List<string> viewNames = new List<string>();

            using (PgSqlConnection connection = new PgSqlConnection(ConnectionString))
            {
                connection.Open();

                using (PgSqlCommand command = new PgSqlCommand
                    (string.Format("SELECT '{0}.' || table_name FROM INFORMATION_SCHEMA.views WHERE table_schema = '{0}'", SchemaName), connection))
                {
                    using (PgSqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            viewNames.Add(reader.GetString(0));
                        }
                    }
                }
            }

            var sqlTemplate = "DROP VIEW IF EXISTS {0} CASCADE;";

            foreach (var funcName in viewNames)
            {
                ExecuteNonQuery(string.Format(sqlTemplate, funcName));
            }
        }

        /// <summary>
        /// Statement runner for derived classes that always uses ConnectionString.
        /// </summary>
        protected object ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(ConnectionString, sql);
        }

        /// <summary>
        /// Opens a new connection for every statement, with a 600-second command timeout. On
        /// failure the SQL text is attached to ex.Data["command"] and the exception is rethrown
        /// with throw;, which keeps its stack trace, so a caller can see which statement failed.
        /// Returns the affected-row count boxed as object.
        /// </summary>
        private object ExecuteNonQuery(string connectionString, string sql)
        {
            if (this.DebugMode)
                this.Notify(sql);

            using (PgSqlConnection connection = new PgSqlConnection(connectionString))
            {
                connection.Open();

                using (PgSqlCommand command = new PgSqlCommand(sql, connection))
                {
                    command.CommandTimeout = 600;
                    command.CommandType = System.Data.CommandType.Text;
                    try
                    {
                        return command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        ex.Data["command"] = sql;
                        throw;
                    }
                }
            }
        }

        protected object ExecuteScalar(string sql)
        {
            return ExecuteScalar(this.ConnectionString, sql);
        }

        /// <summary>
        /// Same connection, timeout, echo and error handling as ExecuteNonQuery. Returns the first
        /// column of the first row, or null when the query returns no rows.
        /// </summary>
        private object ExecuteScalar(string connectionString, string sql)
        {
            if (this.DebugMode)
                this.Notify(sql);

            using (PgSqlConnection connection = new PgSqlConnection(connectionString))
            {
                connection.Open();

                using (PgSqlCommand command = new PgSqlCommand(sql, connection))
                {
                    command.CommandTimeout = 600;
                    command.CommandType = System.Data.CommandType.Text;

                    try
                    {
                        return command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        ex.Data["command"] = sql;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// pg_is_in_recovery() is true on a standby replica. The result is unboxed straight to
        /// bool.
        /// </summary>
        public bool GetInStandBy()
        {
            return
                (bool)Meltavex.Common.Data.Helpers.PgSqlHelper.ExecuteScalar(this.ConnectionString, System.Data.CommandType.Text, "SELECT pg_is_in_recovery()");
        }

        /// <summary>
        /// Treats the existence of a public.migration table as the signal that a migration is in
        /// progress; Update waits on this.
        /// </summary>
        public bool GetIsMigrating()
        {
            PostgreSQL.Data.Helper.PgSqlTableDefinition migrationTable = new PostgreSQL.Data.Helper.PgSqlTableDefinition("public", "migration");
            return (long)this.ExecuteScalar(migrationTable.GetObjectCountSql()) != 0;
        }

        /// <summary>
        /// Queues a statement in site.post_install_items together with a test query and tagged with
        /// this installer's schema. The duplicate check matches on sql_to_execute alone, so queuing
        /// the same statement twice, from any schema, stores only one row. The SQL texts go in as
        /// parameters, so quotes inside them need no escaping.
        /// </summary>
        public void CreatePostInstallTask(string testSql, string executeSql)
        {
            var prms = new List<PgSqlParameter>();
            prms.Add(new PgSqlParameter("prm_execute_sql", executeSql));

            string taskExistsSql = string.Format("SELECT Count(*) FROM {0}.post_install_items WHERE sql_to_execute =:prm_execute_sql", "site");
            var result = (long)PgSqlHelper.ExecuteScalar(this.ConnectionString, System.Data.CommandType.Text, taskExistsSql, prms.ToArray());
            if (result == 0)
            {
                prms.Add(new PgSqlParameter("prm_test_sql", testSql));
                string insertSql = string.Format("INSERT INTO {0}.post_install_items (schema, test_sql_continue_if_true, sql_to_execute) VALUES ('{1}', :prm_test_sql, :prm_execute_sql)", "site", this.SchemaName);
                PgSqlHelper.ExecuteNonQuery(this.ConnectionString, System.Data.CommandType.Text, insertSql, prms.ToArray());
            }
        }

        /// <summary>
        /// reltuples is the planner's estimate from the last VACUUM or ANALYZE, not an exact count.
        /// It is cast to bigint in SQL so the result unboxes as long. relkind 'r' limits the match
        /// to ordinary tables. A missing table yields no row, so null and a result of 0.
        /// </summary>
        public long GetEstimatedRowCount(string tableName)
        {
            var sql = string.Format(@"SELECT CAST (C.reltuples AS bigint) FROM pg_class C 
LEFT JOIN pg_namespace N ON (N.oid = C.relnamespace)
WHERE N.nspname = '{0}' AND relkind='r' AND relname = '{1}'", this.SchemaName, tableName);
            var result = ExecuteScalar(sql);
            if(result == null)
            {
                return 0;
            }
            return (long)result;
        }

        #region Classes

        /// <summary>
        /// Describes an index whose name is derived from its table and columns, and builds its
        /// CREATE, existence and DROP statements. Columns keep an ascending flag each. A column
        /// listed twice makes the constructor throw, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        [Serializable]
        public class IndexSqlHelper : DatabaseObjectSqlHelper
        {
            protected const string IndexFormatTemplate = "{0}_{1}_{2}";

            private readonly Dictionary<string, bool> _columnOrder = new Dictionary<string, bool>();
            public IndexSqlHelper(string schema, bool unique, string table, params string[] columns)
                : base(schema, CreateIndexName(unique, table, columns))
            {
                this.Unique = unique;
                // A FillFactor of "0" means ToSql emits no WITH (FILLFACTOR=...) clause.
                this.FillFactor = "0";
                Table = table;
                foreach (var col in columns)
                    this._columnOrder.Add(col, true);
                
            }

            /// <summary>
            /// Builds table_columns_index or table_columns_unique_index, reducing COALESCE
            /// expressions to their column name. Example: table "orders" with columns "customer_id"
            /// and "COALESCE(deleted, false)", non-unique, gives orders_customer_id_deleted_index.
            /// For the COALESCE item, s is one past the last '(' (9) and l runs up to the comma (16
            /// - 9 = 7), which extracts "deleted".
            /// </summary>
            private static string CreateIndexName(bool unique, string table, params string[] columns)
            {
                List<string> trimmed = new List<string>();

                foreach (string item in columns)
                {
                    if (item.Contains("COALESCE"))
                    {
                        int s = item.LastIndexOf('(') + 1;
                        int l = (item.IndexOf(',') > 0 ? item.IndexOf(',') : item.IndexOf(')')) - s;
                        trimmed.Add(item.Substring(s, l).Trim());
                    }
                    else
                        trimmed.Add(item);
                }


                return string.Format(IndexFormatTemplate, table, string.Join("_", trimmed), unique ? "unique_index" : "index");
            }

            protected string[] Columns
            {
                get
                {
                    return _columnOrder.Keys.ToArray();
                }
            }            

            /// <summary>
            /// Lowercased, these names are the PostgreSQL access methods btree, gin and gist used
            /// after USING.
            /// </summary>
            public enum IndexTypes
            {
                BTree,
                Gin,
                Gist
            }

            public IndexTypes IndexType = IndexTypes.BTree;

            public string FillFactor { get; set; }

            /// <summary>
            /// false marks a column as descending. Naming a column that was not passed to the
            /// constructor throws NotSupportedException.
            /// </summary>
            public void SetColumnOrderDirection(string columnName, bool ascending)
            {
                if (this._columnOrder.ContainsKey(columnName))
                    this._columnOrder[columnName] = ascending;
                else
                    throw new NotSupportedException("The specified column does not exist in the definition for this index.");
            }

            public readonly string Table;
            public readonly bool Unique;
            public string WhereClause { get; set; }

            /// <summary>
            /// Set by CreateIndex for deferred builds. CREATE INDEX CONCURRENTLY avoids blocking
            /// writes but cannot run inside a transaction block.
            /// </summary>
            internal bool UseConcurrentOption { get; set; }

            /// <summary>
            /// Assembles CREATE [UNIQUE ]INDEX[ CONCURRENTLY] name ON schema.table USING method
            /// (columns), followed by the optional fill factor and WHERE clause. Example: schema
            /// "sales", table "orders", column customer_id and default settings give "CREATE INDEX
            /// orders_customer_id_index ON sales.orders USING btree (customer_id) ". A non-numeric
            /// FillFactor, or 0, emits no WITH clause.
            /// </summary>
            public override string ToSql()
            {
                string uniqueness = this.Unique ? "UNIQUE " : string.Empty;

                string fillFactor = null;

                string concurrencyOption = UseConcurrentOption ? " CONCURRENTLY" : string.Empty;

                int fillFactorInt;
                if (int.TryParse(FillFactor, out fillFactorInt))
                {
                    fillFactor = fillFactorInt > 0 ? string.Format(" WITH (FILLFACTOR={0})", fillFactorInt) : string.Empty;
                }

                string indextype = IndexType.ToString().ToLowerInvariant();

                string where = string.IsNullOrWhiteSpace(this.WhereClause) ? null : this.WhereClause.Trim();

                // A WhereClause of "active" becomes "WHERE active", and one that already starts
                // with WHERE is kept as is. It is placed on a new line after the column list,
                // which makes the index partial.
                if (where != null && !where.StartsWith("WHERE", StringComparison.InvariantCultureIgnoreCase))
                {
                    where = "WHERE " + where;
                }
                if (where != null)
                {
                    where = "\n " + where;
                }

                return string.Format("CREATE {3}INDEX{8} {0} ON {5}.{1} USING {6} ({2}) {4}{7}", this.Name, this.Table, GetColumnClause(), uniqueness, fillFactor, this.Schema, indextype, where, concurrencyOption);
            }

            public override string GetObjectCountSql()
            {
                return string.Format("SELECT COUNT(*) FROM pg_indexes WHERE (indexname = '{0}' OR indexname = '{1}') AND schemaname = '{2}'",
                    this.OldName,
                    this.Name,
                    this.Schema);
            }

            public string GetObjectExistsSql()
            {
                return string.Format("SELECT CASE WHEN COUNT(*) > 0 THEN TRUE ELSE FALSE END FROM pg_indexes WHERE (indexname = '{0}' OR indexname = '{1}') AND schemaname = '{2}'",
                    this.OldName,
                    this.Name,
                    this.Schema);
            }

            /// <summary>
            /// The inverse test, stored with a deferred index build: true while neither name
            /// exists.
            /// </summary>
            public string GetObjectDoesNotExistSql()
            {
                return string.Format("SELECT CASE WHEN COUNT(*) > 0 THEN FALSE ELSE TRUE END FROM pg_indexes WHERE (indexname = '{0}' OR indexname = '{1}') AND schemaname = '{2}'",
                    this.OldName,
                    this.Name,
                    this.Schema);
            }

            public string GetDropObjectSql()
            {
                return string.Format("DROP INDEX {0}.{1}",
                    this.Schema,
                    this.Name);
            }

            /// <summary>
            /// Joins the columns with commas and appends " desc" to those set descending, e.g.
            /// "customer_id,created desc".
            /// </summary>
            protected virtual string GetColumnClause()
            {
                List<string> columns = new List<string>();
                
                foreach(var col in this._columnOrder.Keys)
                {
                    var colOrder = col;

                    if (!this._columnOrder[col])
                        colOrder = colOrder + " desc";

                    columns.Add(colOrder);
                }

                return string.Join(",", columns);
            }

        }

        /// <summary>
        /// Full-text index over the concatenated text of its columns, using the english
        /// configuration. It uses GIN when dataIsStatic is true and GiST otherwise, and is always
        /// non-unique.
        /// </summary>
        [Serializable]
        public class FullTextSearchIndexSqlHelper : IndexSqlHelper
        {
            public static string Language
            {
                get
                {
                    return "english";
                }
            }
            public FullTextSearchIndexSqlHelper(string schema, string table, bool dataIsStatic, params string[] columns)
                : base(schema, false, table, columns)
            {
                this.IndexType = dataIsStatic ? IndexTypes.Gin : IndexTypes.Gist;
            }


            /// <summary>
            /// Example: columns title and body give to_tsvector('english', title || body).
            /// Per-column directions are not applied here.
            /// </summary>
            protected override string GetColumnClause()
            {
                return String.Format("to_tsvector('{0}', {1})", Language, String.Join(" || ", this.Columns));
            }
        }
        
        /// <summary>
        /// Describes a primary key constraint. ToSql emits ALTER TABLE table ADD CONSTRAINT name
        /// PRIMARY KEY, then CLUSTERED or NONCLUSTERED according to the Clustered flag, then the
        /// joined column list.
        /// </summary>
        [Serializable]
        public class PrimaryKeySqlHelper : DatabaseObjectSqlHelper
        {
            public readonly string Table;
            public bool Clustered;
            private readonly string[] Columns;

            public PrimaryKeySqlHelper(string schema, string name, string table, params string[] columns)
                : base(schema, name)
            {
                Table = table;
                Columns = columns;
            }

            public override string ToSql()
            {
                string clusteredModifier = Clustered ? "CLUSTERED " : "NONCLUSTERED ";

                return String.Format("ALTER TABLE {1} ADD CONSTRAINT {0} PRIMARY KEY {3} ({2})", this.Name, this.Table, String.Join(",", Columns), clusteredModifier, this.Schema);
            }

            public override string GetObjectCountSql()
            {
                return String.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_NAME = '{0}' AND CONSTRAINT_TYPE = 'PRIMARY KEY' AND CONSTRAINT_SCHEMA = '{1}'", this.Name, this.Schema);
            }
        }

        /// <summary>
        /// Describes a foreign key and its ON DELETE/ON UPDATE actions. The public constructors
        /// name it fk_onTable_referencesTable. When a single column is given, it is used on both
        /// sides unless a separate referenced column is passed.
        /// </summary>
        [Serializable]
        public class ForeignKeySqlHelper : DatabaseObjectSqlHelper
        {
            public enum CascadeOptions
            {
                NoAction,
                SetNull,
                Cascade,
                SetDefault
            }

            public CascadeOptions DeleteOption = CascadeOptions.NoAction;
            public CascadeOptions UpdateOption = CascadeOptions.NoAction;

            public readonly string OnTable;
            public string[] LocalColumns;
            public readonly string ReferencesTable;
            public string[] ReferencesColumns;

            public ForeignKeySqlHelper(string schema, string onTable, string referencesTable, string column)
                : this(schema, String.Format("fk_{0}_{1}", onTable, referencesTable), onTable, referencesTable, new string[] { column }, new string[] { column }, CascadeOptions.NoAction, CascadeOptions.NoAction)
            {
            }

            public ForeignKeySqlHelper(
                string schema,
                string onTable,
                string referencesTable,
                CascadeOptions updateOption,
                CascadeOptions deleteOption,
                string column) : this(
                schema,
                String.Format("fk_{0}_{1}", onTable, referencesTable),
                onTable,
                referencesTable,
                new string[] { column },
                new string[] { column },
                updateOption,
                deleteOption)
            {
            }

            public ForeignKeySqlHelper(string schema, string onTable, string referencesTable, string localColumn, string referencesColumn)
                : this(schema, String.Format("fk_{0}_{1}", onTable, referencesTable), onTable, referencesTable, new string[] { localColumn }, new string[] { referencesColumn }, CascadeOptions.NoAction, CascadeOptions.NoAction)
            {
            }

            public ForeignKeySqlHelper(string schema, string onTable, string referencesTable, string[] localColumns, string[] referencesColumns, CascadeOptions updateOption, CascadeOptions deleteOption)
                : this(schema, String.Format("fk_{0}_{1}", onTable, referencesTable), onTable, referencesTable, localColumns, referencesColumns, updateOption, deleteOption)
            {
            }

            /// <summary>
            /// Table names without a dot are prefixed with the schema. Example: schema "sales",
            /// onTable "orders" and referencesTable "customers" give OnTable "sales.orders" and
            /// ReferencesTable "sales.customers". An already qualified "billing.accounts" is kept
            /// as is.
            /// </summary>
            protected ForeignKeySqlHelper(string schema, string name, string onTable, string referencesTable, string[] localColumns, string[] referencesColumns, CascadeOptions updateOption, CascadeOptions deleteOption)
                : base(schema, name)
            {
                this.DeleteOption = deleteOption;
                this.UpdateOption = updateOption;

                if (!onTable.Contains("."))
                {
                    onTable = schema + "." + onTable;
                }

                OnTable = onTable;
                LocalColumns = localColumns;

                if (!referencesTable.Contains("."))
                {
                    referencesTable = schema + "." + referencesTable;
                }

                ReferencesTable = referencesTable;
                ReferencesColumns = referencesColumns;
            }

            /// <summary>
            /// A null ReferencesColumns falls back to LocalColumns, meaning same-named columns on
            /// both sides. NoAction emits no clause, and PostgreSQL applies NO ACTION by default.
            /// Example: DeleteOption Cascade with UpdateOption NoAction ends in "REFERENCES
            /// sales.customers (customer_id) ON DELETE CASCADE ".
            /// </summary>
            public override string ToSql()
            {
                string updateCommand = "ON UPDATE ";
                string deleteCommand = "ON DELETE ";

                if (ReferencesColumns == null)
                {
                    ReferencesColumns = LocalColumns;
                }

                switch (this.DeleteOption)
                {
                    case CascadeOptions.SetNull: deleteCommand += "SET NULL "; break;
                    case CascadeOptions.Cascade: deleteCommand += "CASCADE "; break;
                    case CascadeOptions.SetDefault: deleteCommand += "SET DEFAULT "; break;
                    default: deleteCommand = string.Empty; break;
                }

                switch (this.UpdateOption)
                {
                    case CascadeOptions.SetNull: updateCommand += "SET NULL "; break;
                    case CascadeOptions.Cascade: updateCommand += "CASCADE "; break;
                    case CascadeOptions.SetDefault: updateCommand += "SET DEFAULT "; break;
                    default: updateCommand = string.Empty; break;
                }

                return String.Format("ALTER TABLE {1} ADD CONSTRAINT {0} FOREIGN KEY ({2}) REFERENCES {3} ({4}) {5}{6}", this.Name, this.OnTable, String.Join(",", LocalColumns), this.ReferencesTable, String.Join(",", ReferencesColumns), deleteCommand, updateCommand, this.Schema);
            }

            public override string GetObjectCountSql()
            {
                return String.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE (CONSTRAINT_NAME = '{0}' OR CONSTRAINT_NAME = '{1}') AND CONSTRAINT_SCHEMA = '{2}'",
                this.OldName,
                this.Name,
                this.Schema);
            }

            /// <summary>
            /// Matches the constraint name together with pg_constraint's confupdtype and
            /// confdeltype codes. A key whose actions have changed therefore counts as not
            /// matching, and CreateForeignKey recreates it.
            /// </summary>
            public string GetObjectCountExactMatchSql()
            {
                return string.Format(
                    "SELECT COUNT(*) FROM pg_constraint c LEFT JOIN pg_class t ON c.conrelid  = t.oid WHERE c.contype = 'f' and c.conname = '{0}' AND c.confupdtype = '{1}' AND c.confdeltype = '{2}'",
                    this.Name,
                    this.ConvertConstraintOption(this.UpdateOption),
                    this.ConvertConstraintOption(this.DeleteOption));
            }

            public string GetObjectDeleteSql()
            {
                return string.Format(
                    "ALTER TABLE {0} DROP CONSTRAINT {1} CASCADE",
                    this.OnTable, this.Name);
            }

            /// <summary>
            /// Maps each option to PostgreSQL's single-letter action code in pg_constraint. 'z'
            /// matches no code, so an undefined enum value never counts as an exact match.
            /// </summary>
            private char ConvertConstraintOption(CascadeOptions option)
            {
                switch(option)
                {
                    case CascadeOptions.NoAction: return 'a';
                    case CascadeOptions.Cascade: return 'c';
                    case CascadeOptions.SetNull: return 'n';
                    case CascadeOptions.SetDefault: return 'd';
                    default: return 'z';
                }
            }
        }

        /// <summary>
        /// Base for the SQL helpers. It keeps the schema, the object name and OldName; derived
        /// classes supply the CREATE statement and a COUNT(*) existence query.
        /// </summary>
        [Serializable]
        public abstract class DatabaseObjectSqlHelper
        {
            public readonly string Schema;
            public readonly string Name;
            public readonly string OldName;

            public abstract string ToSql();
            public abstract string GetObjectCountSql();

            /// <summary>
            /// Keeps names within PostgreSQL's 63-character identifier limit. A longer name becomes
            /// its first 56 characters plus 7 hex characters of its hash, taken to end one
            /// character before the hash's last one. OldName becomes the first 63 characters, the
            /// form PostgreSQL would have truncated it to, so existence checks still find objects
            /// created under that name. Example: a 70-character name gives a Name of 56 + 7 = 63
            /// characters.
            /// </summary>
            public DatabaseObjectSqlHelper(string schema, string name)
            {
                OldName = Name = name;
                
                if (name.Length > 63)
                {
                    string nameHash = BitConverter.ToString(Encryption.GetHash(Name)).Replace("-", "").ToLower();

                    nameHash = nameHash.Substring(nameHash.Length - 8, 7);

                    Name = name.Substring(0, 56) + nameHash;

                    Trace.WriteLine(string.Format("Hash name of object {0} to be 63 characters max. {1}",
                        name, Name));

                    OldName = name.Substring(0, 63);
                }
                this.Schema = schema;
            }
        }

        #endregion
    }
}
