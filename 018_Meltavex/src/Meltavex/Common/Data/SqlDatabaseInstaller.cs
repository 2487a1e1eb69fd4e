using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Meltavex.Data.SiteManagement;
using Meltavex.SiteManagement.Data;

namespace Meltavex.Common.Data {
	/// <summary>
	/// An abstract base class that can manage an SQL database to create or update its schema.
	/// </summary>
	public abstract class SqlDatabaseInstaller : MarshalByRefObject {
		#region Exposed
		#region Exposed Constructors
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public SqlDatabaseInstaller() {
		}
		/// <summary>
		/// Initializes a new instance of the class requesting unicode support or not.
		/// </summary>
		/// <param name="supportUnicode">True if the database schema should support unicode.</param>
		public SqlDatabaseInstaller(bool supportUnicode) {
			_requestUnicode = supportUnicode;
		}
		#endregion

		#region Exposed Events
		public event EventHandler<ProgressionEventArgs> ProgressNotification;
		protected virtual void Notify(string message) {
			if (ProgressNotification != null) {
				ProgressNotification.Invoke(this, new ProgressionEventArgs(message));
			}
		}
		#endregion

		#region Exposed Methods
		/// <summary>
		/// Performs an Update operation on the current database.
		/// </summary>
		public void Update() {
			bool versionTable = false;
            
            #region Input Validation
            if (string.IsNullOrEmpty(this.ConnectionString)) {
				throw new InvalidOperationException("An Install cannot be performed because the Connection String does not have a value.");
			}
			if (string.IsNullOrEmpty(this.DatabaseName)) {
				throw new InvalidOperationException("An Install cannot be performed because the database does not have a name.");
			}
			if (this.Version == null) {
				throw new NotSupportedException("An Install cannot be performed because Version is null.");
			}
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(this.ConnectionString);
			// The name is compared with the catalog without regard to case. This way the database
			// that gets created or checked is the same one that every later call connects to
			// through ConnectionString.
			if (!builder.InitialCatalog.Equals(this.DatabaseName, StringComparison.InvariantCultureIgnoreCase)) {
				throw new InvalidOperationException("An Install cannot be performed because the database name does not match the initial catalog of the connection string.");
			}
			// Later checks and CREATE DATABASE run against master, because the target catalog may
			// not exist yet. The builder keeps the rest of the caller's connection settings.
			builder.InitialCatalog = "Master";
			object sqlServerVersion = DBHelper.ExecuteScalar(builder.ToString(), CommandType.Text, "SELECT @@MicrosoftVersion");
			// @@MicrosoftVersion keeps the major version in its high byte, so 9.0 gives 9 *
			// 16777216 = 150994944, and any 9.x build compares at or above it.
			if ((int)sqlServerVersion < 150994944) { //150994944 = 9.0 (SQL Server 2005)
				throw new InvalidOperationException("SQL Server versions prior to 2005 are no longer supported.");
			}
			#endregion
			object firstValue = DBHelper.ExecuteScalar(builder.ToString(), CommandType.Text, "SELECT Name FROM master.dbo.sysdatabases WHERE name = @DatabaseName", new SqlParameter[] { new SqlParameter("@DatabaseName", this.DatabaseName) });
			// A missing row and a NULL both mean that no database has that name.
			if (firstValue == null || firstValue == DBNull.Value) {
				// The name is bracket-quoted here because CREATE DATABASE cannot take the name as
				// a parameter.
				DBHelper.ExecuteNonQuery(builder.ToString(), CommandType.Text, String.Format("CREATE DATABASE {0}", QuoteIdentifier(this.DatabaseName)));
				Notify(string.Format("Database {0} created", this.DatabaseName));
			}
			// The bitwise AND of two bit columns is 1 only when the database is both read-only and
			// in standby. A database that is read-only but not in standby goes on to the update.
			object readOnly = DBHelper.ExecuteScalar(builder.ToString(), CommandType.Text, "SELECT is_read_only & is_in_standby FROM sys.databases WHERE name = @DatabaseName", new SqlParameter[] { new SqlParameter("@DatabaseName", DatabaseName) });
			if ((bool)readOnly) {
				Notify("The database is in warm stand by mode and will be updated via database replication.");
				return;
			}
			object compatibilityLevel = DBHelper.ExecuteScalar(builder.ToString(), CommandType.Text, "SELECT compatibility_level FROM sys.databases WHERE name = @DatabaseName", new SqlParameter[] { new SqlParameter("@DatabaseName", DatabaseName) });
			// compatibility_level is a tinyint, so it is unboxed as a byte. Any level below 89
			// (for example 80) causes the level to be raised to 90 inside the update, before any
			// scripts run.
			versionTable = ((byte)compatibilityLevel < 89) ? true : false;
			// The early exit happens only when the revision is non-zero and the stored version is
			// at least the script version. A script version with revision 0 always runs the full
			// update, even against an equal stored version.
			if (!this.SkipVersionCheck && this.Version != null && this.Version.Revision != 0 && this.DatabaseVersion != null && this.Version <= this.DatabaseVersion) {
				Notify("The database is already up to date.");
				return;
			}
			if (this.DatabaseVersion != null) {
				Notify(String.Format("The starting version of the {0} database is {1}", this.DatabaseName, this.DatabaseVersion));
			}
			SiteManagementLocal siteManagement = new SiteManagementLocal(this.ConnectionString);
			// BeginUpdate and UpdateComplete form a pair. The finally block below reports
			// UpdateComplete whether or not the steps succeed, and completeSuccessfully tells it
			// which case happened.
			siteManagement.BeginUpdate(this.UseSimpleRecoveryMode());
			bool completeSuccessfully = false;
			try {
                //Get Unicode support 
				_useUnicode = siteManagement.SupportUnicode(_requestUnicode);

				//Set compatibility level to SQL 2005
				if (versionTable) {
					ExecuteNonQuery(string.Format("EXEC sp_dbcmptlevel {0}, 90;", QuoteIdentifier(DatabaseName)));
				}

				#region Update
                // The objects are updated in this order: tables first, then triggers and views
                // that depend on them, then procedures, and then data that may use all of these.
                UpdateTables();
				Notify("Tables are up to date.");
				UpdateTriggers();
				Notify("Triggers are up to date.");
				UpdateViews();
				Notify("Views are up to date.");
				UpdateProcedures();
				Notify("Procedures are up to date.");
				UpdateData();
				Notify("Data is up to date.");
				#endregion

				// The version is written only after every step has returned. A failed step leaves
				// the stored version unchanged, so the next run starts over.
				if (this.Version != null) {
					this.DatabaseVersion = this.Version;
				}

				// This flag is set only when no exception was raised above.
				completeSuccessfully = true;

			} finally {
				siteManagement.UpdateComplete(completeSuccessfully);
			}
		}
        /// <summary>
        /// Replaces all Varchars in the text passed with NVarchars depending on the flag passed in.
        /// </summary>
        /// <param name="originalSql">The Sql to convert if converstion is determined</param>
        /// <param name="unicode">If true this indicates that all varchars should be converted else to ascii</param>
        /// <returns>The SQL with varchars replaced as appropriate</returns>
        public static string NormalizeVarchars(string originalSql, bool unicode) {
            // The unicode flag decides what every unmarked VARCHAR or NVARCHAR becomes. The
            // _nvarchar and _varchar markers pin a type no matter what the flag is.
            string varcharToken = unicode ? "NVARCHAR" : "VARCHAR";
            string sql = originalSql;
            //First lets change the explicit NVARCHARs to a token since
            //we do not wish to have it converted to a varchar, as it was explicitly stated as an NVARCHAR
            sql = SqlDatabaseInstaller.Replace(sql, "_nvarchar", "^meltavex^unicode^");
            sql = SqlDatabaseInstaller.Replace(sql, "_varchar", "^meltavex^text^");
            //Just change all ambigous varchars to keep our true varchars
            sql = SqlDatabaseInstaller.Replace(sql, "NVARCHAR", "^meltavex^implicit^");
            sql = SqlDatabaseInstaller.Replace(sql, "VARCHAR", "^meltavex^implicit^");
            //Replace any changed ambiguous varchars to the correct counter part
            sql = SqlDatabaseInstaller.Replace(sql, "^meltavex^implicit^", varcharToken);
            if (sql.Contains("^meltavex^unicode^")) {
                sql = SqlDatabaseInstaller.Replace(sql, "^meltavex^unicode^", "NVARCHAR");
            }
            if (sql.Contains("^meltavex^text^")) {
                sql = SqlDatabaseInstaller.Replace(sql, "^meltavex^text^", "VARCHAR");
            }
            return sql;
        }
		/// <summary>
		/// Replaces all instances of a string with another string within a given string in a case insensitive way.
		/// The C# Replace is case sensitive and will not match all instances.
		/// </summary>
		/// <param name="sourceString">The original string</param>
		/// <param name="searchString">The string which is will be replaced</param>
		/// <param name="replaceString">The string to replace with</param>
		/// <returns>The new string now replaced with the new string</returns>
		public static string Replace(string sourceString, string searchString, string replaceString) {
			if (sourceString == null) {
				throw new ArgumentNullException("sourceString");
			}
			if (searchString == null) {
				throw new ArgumentNullException("searchString");
			}
			// An empty search string would match at every position and the loop would never
			// advance, so it is refused.
			if (string.IsNullOrEmpty(searchString)) {
				throw new ArgumentException("searchString cannot be an empty string.", "searchString");
			}
			if (replaceString == null) {
				throw new ArgumentNullException("replaceString");
			}
			//If a replace is done this is usually will enough capacity.
			StringBuilder builder = new StringBuilder(sourceString.Length);
			int lastStart = 0;
			int start = 0, length;
			while (start >= 0) {
				// Matching ignores case, so "varchar" and "VarChar" are both found. The search
				// moves past the end of each match, so a replacement that contains the search text
				// is never rescanned.
				start = sourceString.IndexOf(searchString, start, StringComparison.OrdinalIgnoreCase);
				// This is the length of the unmatched text between the end of the previous match
				// and this one. When the match begins right where the previous one ended, the
				// length is zero.
				length = start - lastStart;
				if (start < 0) {
					break;
				}
				if (length > 0) {
					builder.Append(sourceString.Substring(lastStart, length));
				}
				builder.Append(replaceString);
				// The search advances by the length of the search text. Because empty search
				// strings are rejected above, this step always moves forward and the loop always
				// ends.
				start += searchString.Length;
				lastStart = start;
			}
			// This appends the tail after the last match. When nothing matched, the tail is the
			// whole source.
			if (lastStart >= 0) {
				builder.Append(sourceString.Substring(lastStart));
			}
			return builder.ToString();
		}
		#endregion
		#endregion

		#region Internal
		#region Internal Individual Constants
		internal const string ProductVersionSettingName = "Product Version";
		#endregion

		#region Internal Individual Variables
        private readonly bool _requestUnicode;
        private bool? _useUnicode;
        private int? _databaseBuild;
		private Version _databaseVersion;
		#endregion

		#region Internal Helper Methods
		/// <summary>
		/// Executes an SQL command with no return value.
		/// </summary>
		/// <param name="sql">The SQL statement to execute.</param>
		protected object ExecuteNonQuery(string sql) {
            // Only non-query statements get varchar normalization. ExecuteScalar and ExecuteReader
            // send the SQL exactly as given.
            sql = NormalizeVarchars(sql, UseUnicode);
			if (DebugMode) {
				Notify(sql);
			}
			using (SqlConnection connection = new SqlConnection(ConnectionString)) {
				connection.Open();
				using (SqlCommand cmd = new SqlCommand(sql, connection)) {
					// Schema changes can run for a long time, so each command is allowed 600
					// seconds.
					cmd.CommandTimeout = 600;
					cmd.CommandType = System.Data.CommandType.Text;
					try {
						return cmd.ExecuteNonQuery();
					} catch (Exception exception) {
						// The failing SQL text is attached to the exception before it is rethrown.
						// The bare throw keeps the original stack trace.
						exception.Data["command"] = sql;
						throw;
					}
				}
			}
		}
		/// <summary>
		/// Executes an SQL statement and return the first value in the first record of the
		/// returned record set.
		/// </summary>
		/// <param name="sql">The SQL statement to execute.</param>
		protected object ExecuteScalar(string sql) {
			if (DebugMode) {
				Notify(sql);
			}
			using (SqlConnection connection = new SqlConnection(ConnectionString)) {
				connection.Open();
				using (SqlCommand cmd = new SqlCommand(sql, connection)) {
					cmd.CommandTimeout = 600;
					cmd.CommandType = System.Data.CommandType.Text;
					try {
						return cmd.ExecuteScalar();
					} catch (Exception exception) {
						exception.Data["command"] = sql;
						throw;
					}
				}
			}
		}
		/// <summary>
		/// Executes an SQL statement and return the result
		/// </summary>
		/// <param name="sql">The SQL statement to execute.</param>
		protected DataTable ExecuteReader(string sql) {
			if (DebugMode) {
				Notify(sql);
			}
			using (SqlConnection connection = new SqlConnection(ConnectionString)) {
				connection.Open();
				using (SqlCommand cmd = new SqlCommand(sql, connection)) {
					cmd.CommandTimeout = 600;
					cmd.CommandType = System.Data.CommandType.Text;
					try {
						// CloseConnection ties the connection to the reader. The table is fully
						// loaded before the reader is closed, so the returned DataTable does not
						// depend on the connection.
						SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
						DataTable table = new DataTable();
						table.Load(reader);
						reader.Close();
						return table;
					} catch (Exception exception) {
						exception.Data["command"] = sql;
						throw;
					}
				}
			}
		}
		/// <summary>
		/// Quotes a database identifier so it can be safely used in a T-SQL statement.
		/// </summary>
		/// <param name="name">The identifier to quote.</param>
		/// <returns>The identifier enclosed in brackets.</returns>
		private static string QuoteIdentifier(string name) {
			// Any closing bracket inside the name is doubled, so the name stays a single
			// identifier. For example, a]b becomes [a]]b].
			return "[" + name.Replace("]", "]]") + "]";
		}
		#endregion
		#endregion

		#region Not Exposed
		#region Not Exposed Properties
		/// <summary>
		/// Gets the name of the database.
		/// </summary>
		/// <value>The name of the database.</value>
		protected abstract string DatabaseName { get; }
		/// <summary>
		/// Gets the connection string to the database.
		/// </summary>
		/// <value>The connection string to the database.</value>
		protected abstract string ConnectionString { get; }
		/// <summary>
		/// Gets the current version of the database based on the contents of the install scripts.
		/// </summary>
		/// <value>The version based on the install scripts.</value>
		protected abstract Version Version { get; }
        /// <summary>
        /// This value can be read only after Update has determined unicode support. Reading it
        /// earlier throws.
        /// </summary>
        public bool UseUnicode {
            get {
                if (this._useUnicode != null)
                    return (bool)this._useUnicode;
                throw new Exception("The value for UseUnicode has not been determined yet.");
            }
        }
       	/// <summary>
		/// Indicates whether debug mode is enabled or not.
		/// </summary>
		/// <remarks>
		/// Setting this property to "true" causes all SQL statements to be
		/// echoed to the output stream.
		/// </remarks>
		public bool DebugMode { get; set; }
		#endregion

		#region Not Exposed Methods
		protected abstract void UpdateTables();
		protected abstract void UpdateTriggers();
		protected abstract void UpdateViews();
		protected abstract void UpdateProcedures();
		protected abstract void UpdateData();
		#region Not Exposed Database Methods
		/// <summary>
		/// Gets the version of the database.
		/// </summary>
		/// <value>The version of the database.</value>
		/// <exception cref="SqlException">If an error occurs accessing the database version.</exception>
        [Obsolete("DatabaseBuild is obsolete, use DatabaseVersion instead.", true)]
		protected int DatabaseBuild {
			get {
                if (!this._databaseBuild.HasValue) {
                    try {
                        object retVal = DBHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, "SELECT Value FROM Settings WHERE Name = 'Build'");
                        int intRetVal;
                        if (retVal!=null && retVal!=DBNull.Value && Int32.TryParse(retVal.ToString(), out intRetVal)) {
                            this._databaseBuild = intRetVal;
                        }
                    } catch (SqlException) {
                        // We'll just let this slip because the database hasn't even been created yet so there is no db version number.
                    }
                }
                // A missing, NULL or non-numeric Build setting, or a Settings table that is
                // missing, reads as 0.
                if (!this._databaseBuild.HasValue)
                    return 0;
                else
                    return (int)this._databaseBuild;
			}
			private set {
				object retVal = DBHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, "SELECT Value FROM Settings WHERE Name = 'Build'");
				if (retVal == null || retVal == DBNull.Value) {
                    int val = this.Version == null ? 0 : this.Version.Build;
					DBHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
						String.Format("INSERT INTO Settings ([Name], Value) Values ('Build','{0}')", val.ToString())
						);
					this.Notify(String.Format("The setting \"Build\" has been initialized to {0}", val));
				} else {
					int currentValue;
					if (!Int32.TryParse(retVal.ToString(), out currentValue)) {
						currentValue = 0;
					}
                    // The stored Build value is only ever raised, never lowered. A value that is
                    // not numeric counts as 0, so it gets overwritten.
                    if (this.Version != null && this.Version.Build > currentValue) {
						DBHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
							String.Format("UPDATE Settings SET Value = '{0}' WHERE Name = 'Build'", this.Version.Build.ToString())
							);
						this.Notify(String.Format("The setting \"Build\" has been set to {0}", this.Version.Build));
					}
				}
			}
		}
		/// <summary>
		/// Gets the version of the database. 
		/// </summary>
		/// <value>The version of the database.</value>
		/// <exception cref="SqlException">If an error occurs accessing the database version.</exception>
		protected Version DatabaseVersion {
			get {
				// A value that has been found is cached for the life of the instance. A null
				// result is not cached, so the next read queries again.
				if (this._databaseVersion == null) {
					try {
						object retVal = DBHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, String.Format("SELECT Value FROM Settings WHERE Name = '{0}'", ProductVersionSettingName));
                        // The value must parse as a Version. A malformed string throws here, and
                        // that error is not caught by the SqlException handler.
                        if (retVal != null && retVal != DBNull.Value)
                            this._databaseVersion = new Version((string)retVal);
                    } catch (SqlException) {
                        // We'll just let this slip because the database hasn't even been created yet so there is no db version number.
                    }
                }
                return this._databaseVersion;
			}
			private set {
				object retVal = DBHelper.ExecuteScalar(ConnectionString, System.Data.CommandType.Text, String.Format("SELECT COALESCE(Value, '1.0.0.0') FROM Settings WHERE Name = '{0}'", ProductVersionSettingName));
				if (retVal == null || retVal == DBNull.Value) {
					DBHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
						String.Format("INSERT INTO Settings ([Name], Value) Values ('{0}','{1}')", ProductVersionSettingName, this.Version.ToString())
						);
					this.Notify(String.Format("The setting \"{0}\" has been initialized to {1}", ProductVersionSettingName, this.Version));
				} else {
					Version currentValue = new Version((string)retVal);
					if (this.Version > currentValue) {
						DBHelper.ExecuteNonQuery(ConnectionString, System.Data.CommandType.Text,
							String.Format("UPDATE Settings SET Value = '{0}' WHERE Name = '{1}'", this.Version, ProductVersionSettingName)
							);
						this.Notify(String.Format("The setting \"{0}\" has been set to {1}", ProductVersionSettingName, this.Version));
					}
				}
			}
		}
		/// <summary>
		/// The normal update logic will verify if AutoUpdate can be performed on the database.  Setting this value
		/// to true will skip the database version verification logic, allowing such logic to be performed in the "UpdateTables",
		/// "UpdateTriggers", "UpdateViews", "UpdateProcedures", and "UpdateData" methods.
		/// </summary>
		protected bool SkipVersionCheck { get; set; }
		/// <summary>
		/// Enables replication on all columns. This allows all column changes to replicate.
		/// </summary>
		protected void EnableReplication() {
			// This opens a separate SiteManagementLocal on the same connection string as the one
			// Update uses.
			SiteManagementLocal siteManagement = new SiteManagementLocal(this.ConnectionString);
			siteManagement.EnableReplication();
		}
		/// <summary>
		/// This allows forced simple recovery mode. By default it will not change recovery mode.
		/// Some fundementally large changes need forced simple mode to complete in a timely manner.
		/// </summary>
		/// <returns>True if the next database to be upgraded should be forced into simple recovery mode.</returns>
		public virtual bool UseSimpleRecoveryMode() {
			//By default we don't change the recovery mode on database upgrades
			return false;
		}
		/// <summary>
		/// Casts the bit column to bool. A database name with no matching row makes the result
		/// null, and the cast then throws.
		/// </summary>
		public bool GetIsReadOnly() {
			string sql = @"SELECT is_read_only FROM sys.databases WHERE name = @DatabaseName";
			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@DatabaseName", DatabaseName));
			return (bool)DBHelper.ExecuteScalar(this.ConnectionString, System.Data.CommandType.Text, sql, parameters.ToArray());
		}
		/// <summary>
		/// Follows the same rules as GetIsReadOnly, but for the standby flag.
		/// </summary>
		public bool GetInStandBy() {
			string sql = @"SELECT is_in_standby FROM sys.databases WHERE name = @DatabaseName";
			var parameters = new List<SqlParameter>();
			parameters.Add(new SqlParameter("@DatabaseName", DatabaseName));
			return (bool)DBHelper.ExecuteScalar(this.ConnectionString, System.Data.CommandType.Text, sql, parameters.ToArray());
		}
		#endregion
		#endregion
		#endregion

		#region Installer Helper Classes

		/// <summary>
		/// Base class for classes that will make it easier to manage creating database objects.
		/// </summary>
		public abstract class DatabaseObjectSqlHelper {
			/// <summary>
			/// The name of the database object.
			/// </summary>
			public readonly string Name;

			/// <summary>
			/// Generates the T-SQL statement that creates the object if it does not exist.
			/// </summary>
			/// <returns></returns>
			public abstract string ToSql();

			/// <summary>
			/// Initializes a new instance of the class based on the specified name of the object.
			/// </summary>
			public DatabaseObjectSqlHelper(string name) {
				Name = name;
			}
		}

		/// <summary>
		/// A helper class that makes it easier to manage creating database indeces.
		/// </summary>
		public class IndexSqlHelper : DatabaseObjectSqlHelper {
			#region Public members
			/// <summary>
			/// The name of the table on which the index is to be created.
			/// </summary>
			public readonly string Table;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="name">The name of the index.</param>
			/// <param name="table">The name of the table on which to create an index.</param>
			/// <param name="columns">The columns of the table that the index should cover.</param>
			public IndexSqlHelper(string name, string table, params string[] columns)
				: base(name) {
				this.Unique = false;
				this.Clustered = false;
				this.Fillfactor = "0";
				this.Table = table;
				this.Columns = columns;
			}
			/// <summary>
			/// Indicates whether the index to be created is unique
			/// </summary>
			public bool Unique { get; set; }
			/// <summary>
			/// Indicates whether the index to be created is clustered
			/// </summary>
			public bool Clustered { get; set; }
			/// <summary>
			/// Specifies how full of data the leaf node data pages should be. Specifying Fillfactor is particularly
			/// useful when indexes are known to be fragmented in use, or where there will be a high volume
			/// of inserts.
			/// </summary>
			public string Fillfactor { get; set; }
			/// <summary>
			/// An array of column names to include in the index. The columns named by IncludeColumns
			/// are stored in the B-tree at the leaf level so they can be returned or used to qualify a query without SQL Server needing to go to the base table.
			/// Non-key columns can be included in the index to extend the functionallity of the index beyond
			/// just the key columns.
			/// </summary>
			public string[] IncludeColumns { get; set; }

			/// <summary>
			/// Converts the index definition into a T-SQL string
			/// that can be used in an update or install script.
			/// </summary>
			/// <returns>A T-SQL string describing the index.</returns>
			public override string ToSql() {
				string clustered = Clustered ? "CLUSTERED " : string.Empty;
				string unique = Unique ? "UNIQUE " : string.Empty;
				string fillfactor = null;

				int fillfactorValue;
				if (Int32.TryParse(Fillfactor,out fillfactorValue)) {
					// Fillfactor is applied only when it parses to a number above zero. The
					// default "0", and any text that is not a number, leave the WITH clause out.
					fillfactor = fillfactorValue > 0 ? String.Format(" WITH Fillfactor = " + fillfactorValue, 0) : string.Empty;
				}
				// INCLUDE is added only when at least one include column is given.
				string includeColumns = IncludeColumns != null && IncludeColumns.Length != 0 ? string.Format("INCLUDE ({0})", String.Join(",", IncludeColumns)) : "";
				// Existence is checked by index name alone across the whole database, not per
				// table. An index with the same name on another table causes the CREATE to be
				// skipped.
				string sql = string.Format(@"
IF NOT EXISTS (SELECT 1 FROM sysIndexes WHERE name = N'{0}')
    CREATE {3}{4}INDEX {0} ON {1} ({2}) {5} {6}",
					Name, Table, String.Join(",", Columns),
					unique,
					clustered, includeColumns, fillfactor);
				return sql;
			}
			#endregion
			#region Private members
			private string[] Columns;
			#endregion
		}

		/// <summary>
		/// A helper class that makes it easier to manage creating database foreign key constraints.
		/// </summary>
		public class ForeignKeySqlHelper : DatabaseObjectSqlHelper {
			/// <summary>
			/// An enumerated type used to specify the behavior of the foreign key constraint to be created
			/// should the value of DeleteOption or UpdateOption be altered.
			/// </summary>
			public enum CascadeOptions {
				NoAction,
				SetNull,
				Cascade,
				SetDefault
			}
			/// <summary>
			/// Initializes a new instance of the class based on a table referential relationship.
			/// </summary>
			/// <param name="onTable">The name of the table to which the constraint will be added.</param>
			/// <param name="referencesTable">The name of the table referenced by the constraint.</param>
			/// <param name="column">The name of the column in the referencing table.</param>
			public ForeignKeySqlHelper(string onTable, string referencesTable, string column)
				: this(string.Format("FK_{0}_{1}", onTable, referencesTable), onTable, referencesTable, column, column, CascadeOptions.NoAction, CascadeOptions.NoAction) {
			}
			/// <summary>
			/// Initializes a new instance of the class based on a table referential relationship
			/// and update and delete options
			/// </summary>
			public ForeignKeySqlHelper(string onTable, string referencesTable, CascadeOptions updateOption, CascadeOptions deleteOption, string column)
				: this(string.Format("FK_{0}_{1}", onTable, referencesTable), onTable, referencesTable, column, column, updateOption, deleteOption) {
			}
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="onTable">The name of the table to which the constraint will be added.</param>
			/// <param name="referencesTable">The name of the table referenced by the constraint.</param>
			/// <param name="localColumn">The name of the column in the referencing table.</param>
			/// <param name="referencesColumn">The name of the column in the referenced table.</param>
			public ForeignKeySqlHelper(string onTable, string referencesTable, string localColumn, string referencesColumn)
				: this(string.Format("FK_{0}_{1}", onTable, referencesTable), onTable, referencesTable, new string[] { localColumn }, new string[] { referencesColumn }, CascadeOptions.NoAction, CascadeOptions.NoAction) {
			}
			/// <summary>
			/// Initializes a new instance of the class based on the specified name
			/// </summary>
			/// <param name="name">The name of the constraint.</param>
			/// <param name="onTable">The name of the table to which the constraint will be added.</param>
			/// <param name="referencesTable">The name of the table referenced by the constraint.</param>
			/// <param name="localColumn">The name of the column in the referencing table.</param>
			/// <param name="referencesColumn">The name of the column in the referenced table.</param>

			protected ForeignKeySqlHelper(string name, string onTable, string referencesTable, string localColumn, string referencesColumn)
				: this(name, onTable, referencesTable, new string[] { localColumn }, new string[] { referencesColumn }, CascadeOptions.NoAction, CascadeOptions.NoAction) {
			}
			/// <summary>
			/// Initializes a new instance of the class based on the specified name, update and delete options
			/// </summary>
			/// <param name="name">The name of the constraint.</param>
			/// <param name="onTable">The name of the table to which the constraint will be added.</param>
			/// <param name="referencesTable">The name of the table referenced by the constraint.</param>
			/// <param name="localColumn">The name of the column in the referencing table.</param>
			/// <param name="referencesColumn">The name of the column in the referenced table.</param>
			/// <param name="deleteOption">When the referential integrity is removed with the value specified.</param>
			/// <param name="updateOption">When the referential integrity is updated with the value specified.</param>
			protected ForeignKeySqlHelper(string name, string onTable, string referencesTable, string localColumn, string referencesColumn, CascadeOptions updateOption, CascadeOptions deleteOption)
				: this(name, onTable, referencesTable, new string[] { localColumn }, new string[] { referencesColumn }, updateOption, deleteOption) {
			}
			/// <summary>
			/// Initializes a new instance of the class based on the specified name, lists of referenced and referencing tables
			/// and update and delete options.
			/// </summary>
			/// <param name="name">The name of the constraint.</param>
			/// <param name="onTable">The name of the table to which the constraint will be added.</param>
			/// <param name="referencesTable">The name of the table referenced by the constraint.</param>
			/// <param name="localColumns">The array of column names in the referencing table.</param>
			/// <param name="referencesColumns">The array of column names in the referenced table.</param>
			/// <param name="deleteOption">When the referential integrity is removed with the value specified.</param>
			/// <param name="updateOption">When the referential integrity is updated with the value specified.</param>
			protected ForeignKeySqlHelper(string name, string onTable, string referencesTable, string[] localColumns, string[] referencesColumns, CascadeOptions updateOption, CascadeOptions deleteOption)
				: base(name) {
				this.DeleteOption = deleteOption;
				this.UpdateOption = updateOption;
				this.OnTable = onTable;
				this.LocalColumns = localColumns;
				this.ReferencesTable = referencesTable;
				this.ReferencesColumns = referencesColumns;
			}
			/// <summary>
			/// Behavior of the constraint when the referenced record in the referring table is deleted
			/// </summary>
			public CascadeOptions DeleteOption;
			/// <summary>
			/// Behavior of the constraint when the referenced record in the referring table is updated
			/// </summary>
			public CascadeOptions UpdateOption;
			/// <summary>
			/// The name of the table to which the constraint will be added.
			/// </summary>
			public readonly string OnTable;
			/// <summary>
			/// The name of the referencing column in the referencing table.
			/// </summary>
			public string[] LocalColumns;
			/// <summary>
			/// The name of the table referenced by the constraint.
			/// </summary>
			public readonly string ReferencesTable;
			/// <summary>
			/// The name of the referenced column in the referenced table.
			/// </summary>
			public string[] ReferencesColumns;
			/// <summary>
			/// Converts the constraint definition into a T-SQL string
			/// that can be used in an update or install script.
			/// </summary>
			/// <returns>A T-SQL string describing the constraint.</returns>
			public override string ToSql() {
				#region SQL Statement
				string onUpdateString = "ON UPDATE ";
				string onDeleteString = "ON DELETE ";

				// With no referenced columns given, the local column names are reused on the
				// referenced table. This assignment persists on the instance.
				if (ReferencesColumns == null) {
					ReferencesColumns = LocalColumns;
				}

				switch (DeleteOption) {
					case CascadeOptions.SetNull:
						onDeleteString += "SET NULL ";
						break;
					case CascadeOptions.Cascade:
						onDeleteString += "CASCADE ";
						break;
					case CascadeOptions.SetDefault:
						onDeleteString += "SET DEFAULT ";
						break;
					// NoAction, and any value not listed, leaves the clause out, so the server
					// default of NO ACTION applies.
					default:
						onDeleteString = String.Empty;
						break;
				}

				switch (UpdateOption) {
					case CascadeOptions.SetNull:
						onUpdateString += "SET NULL ";
						break;
					case CascadeOptions.Cascade:
						onUpdateString += "CASCADE ";
						break;
					case CascadeOptions.SetDefault:
						onUpdateString += "SET DEFAULT ";
						break;
					default:
						onUpdateString = String.Empty;
						break;
				}

				string sql = String.Format(@"
IF NOT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE CONSTRAINT_NAME = '{0}')
ALTER TABLE {1}
    ADD CONSTRAINT {0} FOREIGN KEY ({2})
    REFERENCES {3} ({4}) {5}{6}",
					Name, OnTable, String.Join(",", LocalColumns), ReferencesTable, String.Join(",", ReferencesColumns), onDeleteString, onUpdateString);
				#endregion

				return sql;
			}
		}

		/// <summary>
		/// A helper class that makes it easier to define an SQL statement that makes alterations to a table's constraint.
		/// </summary>
		public class PrimaryKeySqlHelper : DatabaseObjectSqlHelper {
			private readonly string[] Columns;

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="name">The name of the primary key constraint.</param>
			/// <param name="table">The table associated with the new primary key constraint.</param>
			/// <param name="columns">The list of columns of the table that comprise the primary key.</param>
			public PrimaryKeySqlHelper(string name, string table, params string[] columns)
				: base(name) {
				this.Table = table;
				this.Columns = columns;
			}
			/// <summary>
			/// Determines whether the underlying SQL constraint makes it a clustered index.
			/// </summary>
			public bool Clustered;
			/// <summary>
			/// The table associated with the new primary key constraint.
			/// </summary>
			public readonly string Table;

			/// <summary>
			/// Converts the constraint definition into a t-sql string.
			/// </summary>
			/// <returns>The SQL string that can be used to create a primary key constraint.</returns>
			public override string ToSql() {
				// The clustered setting is always stated explicitly, so the server default never
				// decides it.
				string clustered = Clustered ? "CLUSTERED " : "NONCLUSTERED ";
				string sql = string.Format(@"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_NAME = '{1}' AND CONSTRAINT_TYPE = 'PRIMARY KEY')
ALTER TABLE {1} ADD CONSTRAINT {0} PRIMARY KEY {3} ({2})", Name, Table, String.Join(",", Columns), clustered);
				return sql;
			}
		}

		#endregion
	}
}
