/*
 * Keeps a small "site" schema in a PostgreSQL database that coordinates maintenance work: a lock
 * table that lets one process at a time run an update, a queue of post-install SQL items per
 * schema, and lists of tables to reindex or to skip. BeginUpdate starts an upgrade. It installs or
 * refreshes the schema's tables, foreign key and PL/pgSQL functions, clears locks left by earlier
 * runs of the same process name on this machine, and then takes a one-hour lock. The instance
 * keeps that lock's id for ValidateLock and ReleaseLock. The static lock methods do the same work
 * for callers that hold a lock id themselves. Each statement runs through its own call with the
 * connection string, and no transaction is opened here, so a sequence of steps is not atomic.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Devart.Data.PostgreSql;
using Meltavex.Common.Data.Helpers;
using PostgreSQL.Data.Helper;
namespace Meltavex.Data.SiteManagement
{
	public class SiteManagementHelper
	{
		/// <summary>
		/// Passed to every database call; the class holds no open connection between calls.
		/// </summary>
		public readonly string ConnectionString;
		/// <summary>
		/// Several statements and every PL/pgSQL function below write "site." literally, so this
		/// value and those names must stay the same.
		/// </summary>
		internal const string SiteManagementSchema = "site";
		/// <summary>
		/// Id of the lock taken through the instance AcquireLock. It is null until then; while it
		/// is null, ValidateLock throws and ReleaseLock does nothing.
		/// </summary>
		private Guid? _lockUID;

		public SiteManagementHelper(string connectionString)
		{
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Records the new lock id before returning it so the instance ValidateLock and ReleaseLock
		/// can use it. If _AcquireLock throws, the assignment never happens and the previous value
		/// is kept.
		/// </summary>
		public Guid AcquireLock(string operation, TimeSpan timeRequired)
		{
			_lockUID = _AcquireLock(ConnectionString, operation, Environment.MachineName, timeRequired);
			return _lockUID.Value;
		}

		public void ValidateLock()
		{
			if (!_lockUID.HasValue)
			{
				throw new Exception("No lock exists");
			}
			_ValidateLock(ConnectionString, _lockUID.Value);
		}

		public void ReleaseLock()
		{
			if (!_lockUID.HasValue)
			{
				return;
			}
			_ReleaseLock(ConnectionString, _lockUID.Value);
		}

		/// <summary>
		/// InstallSite must run first because the release and acquire steps call site functions
		/// that it creates. Releasing by process name removes any lock recorded by a process of
		/// this program's name on this machine, including one from another instance still running,
		/// before a one-hour Update lock is taken. An unexpired lock from another machine or
		/// process name is left in place.
		/// </summary>
		public void BeginUpdate()
		{
			InstallSite();
			var parms = new List<PgSqlParameter>();
			parms.Add(new PgSqlParameter("prm_machine", Environment.MachineName));
			parms.Add(new PgSqlParameter("prm_process_name", Process.GetCurrentProcess().ProcessName));
			PgSqlHelper.ExecuteNonQuery(ConnectionString, "site.release_lock_by_process_name", parms.ToArray());
			AcquireLock("Update", TimeSpan.FromHours(1));
		}

		public void UpdateComplete(bool success)
		{
			ReleaseLock();
		}

		/// <summary>
		/// Returns each row of tables_requiring_regular_reindex as one "schema.table" string,
		/// joined in SQL with ||. An empty table gives an empty array, and rows come in no set
		/// order because the query has no ORDER BY.
		/// </summary>
		public string[] GetTablesForRegularReindex()
		{
			var list = new List<string>();
			using (var conn = new PgSqlConnection(ConnectionString))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandType = CommandType.Text;
					cmd.CommandText = string.Format("SELECT schema_name || '.' || table_name FROM {0}.tables_requiring_regular_reindex;", SiteManagementSchema);
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							list.Add(reader.GetString(0));
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Same shape as GetTablesForRegularReindex but reads the exclusion list, so both return
		/// strings in the same "schema.table" form.
		/// </summary>
		public string[] GetTablesToExcludeFromReindex()
		{
			var list = new List<string>();
			using (var conn = new PgSqlConnection(ConnectionString))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandType = CommandType.Text;
					cmd.CommandText = string.Format("SELECT schema_name || '.' || table_name FROM {0}.tables_to_exclude_from_reindex;", SiteManagementSchema);
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							list.Add(reader.GetString(0));
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Queues SQL to run after a schema upgrade, at most once per distinct sql_to_execute text.
		/// The count query matches on that text alone, so the same SQL sent again for a different
		/// schema or test condition is not added a second time.
		/// </summary>
		internal void CreatePostInstallTask(string schemaName, string sqltestCondtion, string sqlToExecute)
		{
			var parms = new List<PgSqlParameter>();
			parms.Add(new PgSqlParameter("prm_execute_sql", sqlToExecute));
			var sql = string.Format("SELECT Count(*) FROM {0}.post_install_items WHERE sql_to_execute =:prm_execute_sql", SiteManagementSchema);
			long count = (long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql, parms.ToArray());
			if (count == 0)
			{
				//Add this item to the list of things to run after schema upgrade is complete
				parms.Add(new PgSqlParameter("prm_test_sql", sqltestCondtion));
				// The insert reuses prm_execute_sql, already in the list from the count query, so
				// only the test and schema parameters are added here.
				parms.Add(new PgSqlParameter("prm_schema", schemaName));
				sql = string.Format("INSERT INTO {0}.post_install_items (schema, test_sql_continue_if_true, sql_to_execute) VALUES (:prm_schema, :prm_test_sql, :prm_execute_sql)", SiteManagementSchema);
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql, parms.ToArray());
			}
		}

		/// <summary>
		/// Stamps start_time with the database clock. The row stays queued until MarkTaskAsComplete
		/// deletes it, so a task that was started but never completed is still returned by
		/// GetPostProcessTasks.
		/// </summary>
		internal void MarkTaskAsStarted(PostProcessTask task)
		{
			string sql = string.Format("UPDATE {0}.post_install_items SET start_time = now() WHERE post_install_item_id = {1}", SiteManagementSchema, task.ID);
			PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql);
		}

		/// <summary>
		/// Completion deletes the row rather than flagging it, so the item cannot be returned
		/// again.
		/// </summary>
		internal void MarkTaskAsComplete(PostProcessTask task)
		{
			string sql = string.Format("DELETE FROM {0}.post_install_items WHERE post_install_item_id = {1}", SiteManagementSchema, task.ID);
			PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sql);
		}

		/// <summary>
		/// Loads every queued item for one schema, started or not. ID is read as a 32-bit integer,
		/// matching the serial key column.
		/// </summary>
		internal IEnumerable<PostProcessTask> GetPostProcessTasks(string schema)
		{
			string sql = "SELECT post_install_item_id, test_sql_continue_if_true, sql_to_execute FROM site.post_install_items WHERE schema = :prm_schema";
			var list = new List<PostProcessTask>();
			using (var conn = new PgSqlConnection(ConnectionString))
			{
				conn.Open();
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = sql;
					cmd.CommandType = CommandType.Text;
					cmd.Parameters.Add(new PgSqlParameter("prm_schema", schema));
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
						{
							list.Add(new PostProcessTask
							{
								ID = reader.GetInt32(0),
								CheckShouldPerformSql = reader.GetString(1),
								SqlToExecute = reader.GetString(2),
								Schema = schema
							});
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Brings the tables_requiring_regular_reindex row for one table in line with its
		/// RequiresFrequentReindexing flag, and a null flag leaves the database untouched.
		/// Otherwise the current state is read as a count, and only a mismatch writes: a true flag
		/// with no row inserts one, and a false flag with an existing row deletes it. For example,
		/// a table flagged false whose row exists gets count 1, passes both early returns and
		/// reaches the DELETE.
		/// </summary>
		internal void ConfigureFrequentReindexForTable(PgSqlTableDefinition table)
		{
			if (!table.RequiresFrequentReindexing.HasValue)
			{
				return;
			}
			string sql = string.Format("SELECT COUNT(*) FROM {0}.tables_requiring_regular_reindex WHERE schema_name = :prm_schema_name AND table_name = :prm_table_name",
			                           SiteManagementSchema);
			var countParms = new[] { new PgSqlParameter("prm_schema_name", table.Schema), new PgSqlParameter("prm_table_name", table.Table) };
			bool requiresFrequentReindexInDb = ((long) PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql, countParms)) != 0;

			//Given desired setting and existing setting in the database, do we need to change the state of the database record?
			if (requiresFrequentReindexInDb)
			{
				if (table.RequiresFrequentReindexing.Value)
				{ //True == True
					//Do nothing.  The record already exists in the database marking the table as requiring frequent reindex
					return;
				}
			}
			if (!requiresFrequentReindexInDb)
			{
				if (!table.RequiresFrequentReindexing.Value)
				{ //False == False
					//Do nothing.  No record exists to say it does require frequent reindex.  It doesn't for our purposes
					return;
				}
			}

			//If we're here, something has changed.
			//If we need to change it, do it
			string sqlToExecute = null;
			if (table.RequiresFrequentReindexing.Value)
			{ //In this case, database requiresFrequentReindexInDb is false
				//Add an entry to the tables_requiring_regular_reindex table.
				sqlToExecute = string.Format("INSERT INTO {0}.tables_requiring_regular_reindex (schema_name, table_name) Values (:prm_schema_name, :prm_table_name);",
					SiteManagementSchema);
			}
			else
			{
				//remove the entry from the database
				sqlToExecute = string.Format("DELETE FROM {0}.tables_requiring_regular_reindex WHERE schema_name = :prm_schema_name AND table_name = :prm_table_name;",
					SiteManagementSchema);
			}
			if(!string.IsNullOrWhiteSpace(sqlToExecute))
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sqlToExecute, new[] { new PgSqlParameter("prm_schema_name", table.Schema), new PgSqlParameter("prm_table_name", table.Table) });
		}

		#region Locking

		/// <summary>
		/// Static form for callers that keep the lock id themselves; nothing is stored on an
		/// instance.
		/// </summary>
		public static Guid AcquireLock(string connectionString, string operation, TimeSpan timeRequired)
		{
			return _AcquireLock(connectionString, operation, Environment.MachineName, timeRequired);
		}

		public static void ReleaseLock(string connectionString, Guid lockUID)
		{
			_ReleaseLock(connectionString, lockUID);
		}

		/// <summary>
		/// Removes every lock recorded by a process with this program's name on this machine,
		/// whatever its process id, which covers locks left by runs that have since exited.
		/// </summary>
		public static void ReleaseOldLocks(string connectionString)
		{
			_ReleaseOldLocks(connectionString, Environment.MachineName, Process.GetCurrentProcess().ProcessName);
		}

		/// <summary>
		/// Narrower than ReleaseOldLocks: only locks taken by this running process id on this
		/// machine are removed.
		/// </summary>
		public static void ReleaseCurrentLocks(string connectionString)
		{
			_ReleaseCurrentLocks(connectionString, Environment.MachineName, Process.GetCurrentProcess().Id);
		}

		public static void ValidateLock(string connectionString, Guid lockUID)
		{
			_ValidateLock(connectionString, lockUID);
		}

		public static void ExtendLock(string connectionString, Guid lockUID, TimeSpan timeRequired)
		{
			_ExtendLock(connectionString, lockUID, timeRequired);
		}

		/// <summary>
		/// Calls site.acquire_lock, which first deletes every expired lock and then inserts a new
		/// row, returning its generated uuid through the ReturnValue parameter.
		/// </summary>
		private static Guid _AcquireLock(string connectionString, string operation, string machine, TimeSpan timeRequired)
		{
			var configParameters = new List<PgSqlParameter>();
			configParameters.Clear();
			configParameters.Add(new PgSqlParameter("prm_description", operation));
			configParameters.Add(new PgSqlParameter("prm_machine", Environment.MachineName));
			configParameters.Add(new PgSqlParameter("prm_process_name", Process.GetCurrentProcess().ProcessName));
			configParameters.Add(new PgSqlParameter("prm_process_id", Process.GetCurrentProcess().Id));
			// Expiration is computed from the client clock in UTC: a two-hour request at 08:00 UTC
			// stores 10:00.
			configParameters.Add(new PgSqlParameter("prm_expiration_utc", DateTime.UtcNow.Add(timeRequired)));
			var returnValueParm = new PgSqlParameter("return_value", PgSqlType.UniqueIdentifier);
			returnValueParm.Direction = ParameterDirection.ReturnValue;
			returnValueParm.IsNullable = true;
			configParameters.Add(returnValueParm);
			try
			{
				using (var conn = new PgSqlConnection(connectionString))
				{
					conn.Open();
					using (var cmd = new PgSqlCommand("site.acquire_lock", conn))
					{
						cmd.CommandType = CommandType.StoredProcedure;
						cmd.Parameters.AddRange(configParameters.ToArray());
						cmd.ExecuteNonQuery();
					}
				}
				// The return value parameter is only filled once the command has executed, so it
				// is read after the connection block finishes.
				return (Guid)returnValueParm.Value;
			}
			catch (PgSqlException ex)
			{
				// 23505 is PostgreSQL's unique-violation state. Here it means the insert collided
				// with an existing lock row, which is reported as ExclusiveLockException, while
				// every other database error is rethrown unchanged.
				if (ex.ErrorCode == "23505")
				{
					throw new ExclusiveLockException("The database cannot be upgraded at this time because another process has an exclusive lock on the database.");
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Releasing a lock id that no longer exists is not an error; site.release_lock simply
		/// deletes no rows.
		/// </summary>
		private static void _ReleaseLock(string connectionString, Guid lockUID)
		{
			var configParameters = new List<PgSqlParameter>();
			configParameters.Add(new PgSqlParameter("prm_lock_uid", lockUID));
			PgSqlHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "site.release_lock", configParameters.ToArray());
		}

		private static void _ReleaseOldLocks(string connectionString, string machine, string processName)
		{
			var parms = new List<PgSqlParameter>();
			parms.Add(new PgSqlParameter("prm_machine", machine));
			parms.Add(new PgSqlParameter("prm_process_name", processName));
			PgSqlHelper.ExecuteNonQuery(connectionString, "site.release_lock_by_process_name", parms.ToArray());
		}

		private static void _ReleaseCurrentLocks(string connectionString, string machine, int processID)
		{
			var parms = new List<PgSqlParameter>();
			parms.Add(new PgSqlParameter("prm_machine", machine));
			parms.Add(new PgSqlParameter("prm_process_id", processID));
			PgSqlHelper.ExecuteNonQuery(connectionString, "site.release_lock_by_process_id", parms.ToArray());
		}

		/// <summary>
		/// A lock id with no row fails as not valid; this includes a lock already released, or one
		/// swept away as expired by a later acquire. A row whose expiration_utc is before the
		/// current UTC time fails as expired, and nothing in the database is changed either way.
		/// </summary>
		private static void _ValidateLock(string connectionString, Guid lockUID)
		{
			var configParameters = new List<PgSqlParameter>();
			configParameters.Clear();
			configParameters.Add(new PgSqlParameter("prm_lock_uid", lockUID));
			var returnValue = PgSqlHelper.ExecuteScalar(connectionString, CommandType.Text, "SELECT expiration_utc FROM site.locks WHERE lock_uid = :prm_lock_uid", configParameters.ToArray());
			if (returnValue == null || returnValue == DBNull.Value)
			{
				throw new Exception("The supplied lock is not valid.");
			}
			var expiration = (DateTime)returnValue;
			expiration = expiration.ToLocalTime();
			if (expiration.ToUniversalTime() < DateTime.UtcNow)
			{
				throw new Exception("The supplied lock has expired.");
			}
		}

		/// <summary>
		/// The new expiration is now plus timeRequired, not the old expiration plus it: asking for
		/// 30 minutes at 10:00 UTC sets 10:30 even if the lock already ran to 11:00.
		/// </summary>
		private static void _ExtendLock(string connectionString, Guid lockUID, TimeSpan timeRequired)
		{
			var configParameters = new List<PgSqlParameter>();
			configParameters.Add(new PgSqlParameter("prm_lock_uid", lockUID));
			configParameters.Add(new PgSqlParameter("prm_expiration_utc", DateTime.UtcNow.Add(timeRequired)));
			var returnValue = PgSqlHelper.ExecuteScalar(connectionString, CommandType.StoredProcedure, "site.extend_lock", configParameters.ToArray());
			if (returnValue == null || returnValue == DBNull.Value)
			{
				throw new ExclusiveLockException("The lock could not be extended because it is no longer valid.");
			}
		}

		#endregion

		#region Installation

		/// <summary>
		/// Creates the site schema if needed, then uses the Product Version setting to decide
		/// whether to rerun the install steps. The tables, functions and version write below run
		/// only when the version check does not return early.
		/// </summary>
		private void InstallSite()
		{
			var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
			//Add additional schemas used by this version of the application
			object returnValue = null;
			// pg_namespace lists every schema, so a null result means site does not exist yet.
			returnValue = PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, string.Format("SELECT nspname FROM pg_namespace WHERE nspname = '{0}'", SiteManagementSchema));
			if (returnValue == null || returnValue == DBNull.Value)
			{
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, string.Format("CREATE schema {0}", SiteManagementSchema));
			}

			// The settings table is checked first because on a fresh database it does not exist,
			// and the version query would fail against it.
			returnValue = PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, string.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = '{0}' AND table_name = '{1}'", SiteManagementSchema, "settings"));
			if ((long)returnValue > 0)
			{
				string sql = string.Format("SELECT value FROM {0}.settings WHERE name = 'Product Version'", SiteManagementSchema);
				returnValue = PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
				// A missing Product Version row gives null and is treated as version 1.0.
				var databaseVersion = returnValue == null ? new Version(1, 0) : new Version((string)returnValue);
				if (databaseVersion > assemblyVersion && assemblyVersion.Revision != 0)
				{ //if the version numbers match, always update
					return;
				}
			}

			// Each step can be rerun: tables and columns are added only when missing, and
			// functions use CREATE OR REPLACE.
			UpdateTables();
			UpdateTriggers();
			UpdateViews();
			UpdateProcedures();
			UpdateData();

			// The stored version is not touched while a debugger is attached or when the revision
			// is zero, so those runs leave the recorded version as it was.
			if (!Debugger.IsAttached)
			{ //When deploying in production, increment build number in the database
				if (assemblyVersion.Revision > 0)
				{
					returnValue = PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, string.Format("SELECT COALESCE(value, '1.0.0.0') FROM site.settings WHERE name = '{0}'", "Product Version"));
					if (returnValue == null || returnValue == DBNull.Value)
					{
						//if it doesn't exist, then insert it
						PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, string.Format("INSERT INTO site.settings (name, value) Values ('{0}','{1}')", "Product Version", assemblyVersion.ToString()));
					}
					else
					{
						var returnedVersion = new Version((string)returnValue);
						if (assemblyVersion > returnedVersion)
						{
							//If the version exists, then only update it if we're incrementing the version.
							//We don't have concurrency control for this stuff.
							PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, string.Format("UPDATE site.settings SET value = '{0}' WHERE name = '{1}'", assemblyVersion.ToString(), "Product Version"));
						}
					}
				}
			}
		}

		/// <summary>
		/// Declares each site table and hands it to CreateOrUpdateTableDefinition, which creates
		/// missing tables and adds missing columns but never drops, retypes or renames existing
		/// ones.
		/// </summary>
		private void UpdateTables()
		{
			var table = new PgSqlTableDefinition(SiteManagementSchema, "backups");
			table.AddColumn("backup_id", "serial", true, null, false);
			table.AddColumn("operation_id", "int", false, null, true);
			table.AddColumn("archive_start_utc", "timestamp without time zone", false, null, true);
			table.AddColumn("archive_end_utc", "timestamp without time zone", false, null, true);
			table.AddColumn("global_file", "citext", false, null, true);
			table.AddColumn("data_file", "citext", false, null, false);
			CreateOrUpdateTableDefinition(table);
			
			//Locks
			table = new PgSqlTableDefinition(SiteManagementSchema, "locks");
			// uuid_generate_v4 comes from the uuid-ossp extension and the citext type from the
			// citext extension, so both must be installed in the database before these definitions
			// can be created.
			table.AddColumn("lock_uid", "uuid", true, "uuid_generate_v4()", false);
			table.AddColumn("database", "citext", false, null, false);
			table.AddColumn("machine", "citext", false, null, false);
			table.AddColumn("process_name", "citext", false, null, false);
			table.AddColumn("process_id", "integer", false, null, false);
			table.AddColumn("start_utc", "timestamp without time zone", false, "utcnow", false);
			table.AddColumn("expiration_utc", "timestamp without time zone", false, null, false);
			table.AddColumn("description", "citext", false, null, false);
			CreateOrUpdateTableDefinition(table);
			// acquire_lock writes the same database value into every row, so this index on
			// database is what makes a second insert collide while an unexpired lock exists.
			// _AcquireLock turns that collision into ExclusiveLockException. The index is created
			// only when the count query finds none.
			var indexHelper = new Meltavex.Common.Data.PgSqlDatabaseInstaller.IndexSqlHelper(SiteManagementSchema, true, "locks", new string[] { "database" });
			if ((long)PgSqlHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, indexHelper.GetObjectCountSql()) == 0)
			{
				PgSqlHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text, indexHelper.ToSql());
			}

			// Maintenance Operations
			table = new PgSqlTableDefinition(SiteManagementSchema, "maintenance_operations");
			table.AddColumn("operation_id", "serial", true, null, false);
			table.AddColumn("start_utc", "timestamp without time zone", false, "utcnow", false);
			table.AddColumn("end_utc", "timestamp without time zone", false, null, true);
			table.AddColumn("success", "boolean", false, null, true);
			table.AddColumn("operation", "citext", false, null, false);
			CreateOrUpdateTableDefinition(table);

			// Post Install Items
			var tableExistsInDatabase = (long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT Count(*) FROM information_schema.columns WHERE table_name = 'post_install_items' AND column_name = 'task_type'") > 0;
			if (tableExistsInDatabase)
			{ //drop and remake simply because it's early in our usage of this table.  later we can't do this.
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, string.Format("DROP TABLE {0}.post_install_items", SiteManagementSchema));
			}
			table = new PgSqlTableDefinition(SiteManagementSchema, "post_install_items");
			table.AddColumn("post_install_item_id", "serial", true, null, false);
			table.AddColumn("schema", "citext", false, null, false);
			table.AddColumn("test_sql_continue_if_true", "citext", false, null, false);
			table.AddColumn("sql_to_execute", "citext", false, null, false);
			table.AddColumn("start_time", "timestamp without time zone", false, null, true);
			CreateOrUpdateTableDefinition(table);

			// settings
			table = new PgSqlTableDefinition(SiteManagementSchema, "settings");
			table.AddColumn("setting_id", "serial", true, null, false);
			table.AddColumn("name", "citext", false, null, false);
			table.AddColumn("value", "citext", false, null, true);
			table.AddColumn("created_on_date", "timestamp without time zone", false, "now()", false);
			table.AddColumn("last_update_date", "timestamp without time zone", false, "now()", false);
			CreateOrUpdateTableDefinition(table);
			indexHelper = new Meltavex.Common.Data.PgSqlDatabaseInstaller.IndexSqlHelper(SiteManagementSchema, true, "settings", new string[] {"name"});
			if ((long) PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, indexHelper.GetObjectCountSql()) ==
			    0)
			{
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, indexHelper.ToSql());
			}

			//tables that require reindexing after conversions
			table = new PgSqlTableDefinition(SiteManagementSchema, "tables_requiring_regular_reindex");
			// Both name columns are marked as key, so a schema and table pair has at most one row,
			// which ConfigureFrequentReindexForTable relies on when it treats any nonzero count as
			// present.
			table.AddColumn(new PgSqlTableDefinition.ColumnOptions("schema_name", "citext") { IsKey = true});
			table.AddColumn(new PgSqlTableDefinition.ColumnOptions("table_name", "citext") { IsKey = true});
			table.AddColumn("created_on", "timestamp without time zone", false, "now()", false);
			CreateOrUpdateTableDefinition(table);
			
			//tables that we don't want to reindex
			table = new PgSqlTableDefinition(SiteManagementSchema, "tables_to_exclude_from_reindex");
			table.AddColumn(new PgSqlTableDefinition.ColumnOptions("schema_name", "citext") { IsKey = true});
			table.AddColumn(new PgSqlTableDefinition.ColumnOptions("table_name", "citext") { IsKey = true});
			table.AddColumn("created_on", "timestamp without time zone", false, "now()", false);
			CreateOrUpdateTableDefinition(table);

			//Foreign Keys table
			var fkHelper = new Meltavex.Common.Data.PgSqlDatabaseInstaller.ForeignKeySqlHelper(SiteManagementSchema, "backups", "maintenance_operations", "operation_id", "operation_id");
			fkHelper.DeleteOption = Meltavex.Common.Data.PgSqlDatabaseInstaller.ForeignKeySqlHelper.CascadeOptions.Cascade;
			fkHelper.UpdateOption = Meltavex.Common.Data.PgSqlDatabaseInstaller.ForeignKeySqlHelper.CascadeOptions.Cascade;
			// Orphan backup rows are deleted only when the foreign key is absent, since creating
			// it would fail while any backups.operation_id has no matching maintenance operation.
			// Rows with a null operation_id also satisfy NOT EXISTS and are deleted.
			if ((long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, fkHelper.GetObjectCountSql()) == 0)
			{
				//Pre-clean the backups table of any rows that would violate this constraint when it's added
				var sqltoexecute = "DELETE FROM site.backups AS b WHERE NOT EXISTS (SELECT 1 FROM site.maintenance_operations AS o WHERE o.operation_id = b.operation_id)";
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, sqltoexecute);
			}
			CreateForeignKey(fkHelper);
		}

		private void UpdateTriggers()
		{
		}

		private void UpdateViews()
		{
		}

		/// <summary>
		/// Recreates the lock, maintenance-operation and backup functions with CREATE OR REPLACE on
		/// each install, so a changed body here takes effect on the next install that passes the
		/// version check. acquire_lock clears expired rows before inserting, so a stale lock from a
		/// crashed process stops blocking once its expiration_utc passes. In PostgreSQL, changing a
		/// function's parameter types creates an overload rather than replacing the old function.
		/// </summary>
		private void UpdateProcedures()
		{
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.acquire_lock(\r\n\tprm_description public.CITEXT,\r\n\tprm_machine public.CITEXT,\r\n\tprm_process_name public.CITEXT,\r\n\tprm_process_id integer,\r\n\tprm_expiration_utc timestamp without time zone\r\n\t)\r\n  RETURNS uuid AS\r\n$BODY$\r\nDECLARE\r\n\tv_lock_uid UUID;\r\nBEGIN\r\n\tDELETE FROM site.locks\r\n\tWHERE expiration_utc < CAST(NOW() at time zone 'utc' as timestamp without time zone);\r\n\r\n\tINSERT INTO site.locks (database, machine, process_name, process_id, expiration_utc, description)\r\n\tVALUES ('meltavex', prm_machine, prm_process_name, prm_process_id, prm_expiration_utc, prm_description)\r\n\tRETURNING lock_uid INTO v_lock_uid;\r\n\r\n\tRETURN v_lock_uid;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.extend_lock(\r\n\tprm_lock_uid uuid,\r\n\tprm_expiration_utc timestamp without time zone\r\n\t)\r\n  RETURNS void AS\r\n$BODY$\r\nBEGIN\r\n\tUPDATE site.locks SET expiration_utc = prm_expiration_utc\r\n\tWHERE lock_uid = prm_lock_uid;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.release_lock(\r\n\tprm_lock_uid  uuid\r\n\t)\r\n  RETURNS void AS\r\n$BODY$\r\nBEGIN\r\n\tDELETE FROM site.locks\r\n\tWHERE lock_uid = prm_lock_uid;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.release_lock_by_process_id(\r\n\tprm_machine public.CITEXT,\r\n\tprm_process_id integer\r\n\t)\r\n  RETURNS void AS\r\n$BODY$\r\nBEGIN\r\n\tDELETE FROM site.locks\r\n\tWHERE machine = prm_machine AND process_id = prm_process_id;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.release_lock_by_process_name(\r\n\tprm_machine public.CITEXT,\r\n\tprm_process_name public.CITEXT\r\n\t)\r\n  RETURNS void AS\r\n$BODY$\r\nBEGIN\r\n\tDELETE FROM site.locks\r\n\tWHERE machine = prm_machine AND process_name = prm_process_name;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.maintenance_operations_insert(\r\n\tprm_operation public.CITEXT\r\n\t)\r\n  RETURNS int AS\r\n$BODY$\r\nDECLARE\r\n\tv_operation_id int;\r\nBEGIN\r\n\tINSERT INTO site.maintenance_operations (operation)\r\n\tVALUES (prm_operation)\r\n\tRETURNING operation_id INTO v_operation_id;\r\n\r\n\tRETURN v_operation_id;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
			PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "CREATE OR REPLACE FUNCTION site.backup_insert(\r\n\tprm_operation_id integer,\r\n\tprm_global_filename public.CITEXT,\r\n\tprm_data_filename public.CITEXT\r\n\t)\r\n  RETURNS int AS\r\n$BODY$\r\nDECLARE\r\n\tv_backup_id int;\r\nBEGIN\r\n\tINSERT INTO site.backups (operation_id, global_file, data_file)\r\n\tVALUES (prm_operation_id, prm_global_filename, prm_data_filename)\r\n\tRETURNING backup_id INTO v_backup_id;\r\n\r\n\tRETURN v_backup_id;\r\nEND;\r\n$BODY$\r\n  LANGUAGE plpgsql;");
		}

		private void UpdateData()
		{

		}

		/// <summary>
		/// Table existence is tested first; a missing table is built in one statement from all its
		/// columns, and the method returns. For an existing table, each column is checked on its
		/// own and added when missing, so a column whose type or default changed in the definition
		/// is left as it is in the database.
		/// </summary>
		private void CreateOrUpdateTableDefinition(PgSqlTableDefinition table)
		{
			if ((long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, table.GetObjectCountSql()) == 0)
			{
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, table.GetCreateTableSql());
				return;
			}
			foreach (var column in table.Columns)
			{
				if ((long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, column.GetObjectCountSql()) == 0)
				{
					//if the collumn doesn't exist, add it.
					PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, column.GetAlterTableSql());
				}
			}
		}

		/// <summary>
		/// A key that exists but does not exactly match the definition is dropped and then
		/// recreated, a matching key is left alone, and a missing key is created.
		/// </summary>
		private void CreateForeignKey(Meltavex.Common.Data.PgSqlDatabaseInstaller.ForeignKeySqlHelper fkHelper)
		{
			bool fkExists = ((long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, fkHelper.GetObjectCountSql()) != 0);
			bool fkExistsAndCorrect = (fkExists && (((long)PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, fkHelper.GetObjectCountExactMatchSql())) != 0));
			if ((fkExists) && !(fkExistsAndCorrect))
			{
				PgSqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, fkHelper.GetObjectDeleteSql());
				fkExists = false;
			}
			if (!fkExists)
			{
				PgSqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, fkHelper.ToSql());
			}
		}

		#endregion
	}
}
