/*
 * Manages a separate SQL Server catalog, SiteManagement_Local, that records maintenance state,
 * backups, operations, settings and locks for other databases on the same server. The constructor
 * keeps the caller's catalog as the managed database and points its own connection at the
 * management catalog. BeginUpdate creates or upgrades that catalog's schema, registers the managed
 * database, turns off AUTO_CLOSE and AUTO_SHRINK, clears stale locks from this process name and
 * takes a one-hour "Update" lock. UpdateComplete then writes Completed or Failed and releases the
 * lock. Locks are rows in the Locks table, and a unique index is requested on Locks.DatabaseName,
 * so a second insert for the same database raises SQL error 2601, which becomes an
 * ExclusiveLockException. The static lock methods accept a connection string for any catalog and
 * rewrite it to the management catalog first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Common.Data;
using static Meltavex.Common.Data.SqlDatabaseInstaller;

namespace Meltavex.SiteManagement.Data
{
    /////////////////////////////////////////////////////////////
    public class SiteManagementLocal
    {
        /// <summary>
        /// Used as the connection's Initial Catalog, in CREATE DATABASE and in the three-part names
        /// queried through master, so changing it moves every table, procedure and lock.
        /// </summary>
        const string SiteManagementLocalCatalogName = "SiteManagement_Local";
        /// <summary>
        /// The caller's connection string with Initial Catalog replaced by SiteManagement_Local;
        /// every instance query runs here, not in the managed database.
        /// </summary>
        readonly string ConnectionString;            // This is the connection string to the SiteManagement_Local database
        /// <summary>
        /// The Initial Catalog from the caller's original connection string; it is the key used in
        /// DatabaseMaintenanceInfo and Locks rows.
        /// </summary>
        readonly string Database;                       // This is the name of the database that we are managing with this object
        /// <summary>
        /// Id of the last lock taken through this instance. ReleaseLock does not clear it, so a
        /// later ValidateLock queries the deleted row and throws "not valid" instead of "No lock
        /// exists".
        /// </summary>
        Guid? _lockUID;
        /// <summary>
        /// Cache for SupportUnicode: null until the first call, then fixed for the life of this
        /// instance, including a value that came from the first call's defaultValue.
        /// </summary>
        bool? _supportUnicode;

        public enum BackupStatuses { Processing, Completed, Failed, Aborted };
        /// <summary>
        /// Member names are written with ToString into DatabaseMaintenanceInfo.UpgradeState, so
        /// renaming a member changes the stored text.
        /// </summary>
        public enum InstallationStatuses { Processing, Completed, Failed };

        /////////////////////////////////////////////////////////////
        public SiteManagementLocal(string connectionString)
        {
            // For example, "Data Source=srv;Initial Catalog=Shop" gives Database = "Shop" and a
            // ConnectionString for SiteManagement_Local on the same server, with the same
            // credentials.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            Database = builder.InitialCatalog;
            builder.InitialCatalog = SiteManagementLocalCatalogName;
            ConnectionString = builder.ConnectionString;
        }

        /////////////////////////////////////////////////////////////
        public Guid AcquireLock(string databaseName, string operation, TimeSpan timeRequired)
        {
            // Stores the id so ReleaseLock and ValidateLock can use it; if _AcquireLock throws,
            // the assignment does not happen and any earlier id is kept.
            _lockUID = _AcquireLock(ConnectionString, databaseName, operation, Environment.MachineName, timeRequired);
            return _lockUID.Value;
        }

        /////////////////////////////////////////////////////////////
        public void ReleaseLock()
        {
            // Does nothing when no lock has been acquired on this instance.
            if (_lockUID == null) return;
            _ReleaseLock(ConnectionString, _lockUID.Value);
        }

        /////////////////////////////////////////////////////////////
        public void BeginUpdate(bool useSimpleRecoveryMode)
        {
            //Make sure the database exists
            InstallSiteManagementLocal();

            // Register this database with SiteManagement_Local so that we know to run maintenance on it. There 
            // are exceptions like the master database that we want to ignore
            RegisterDatabase(useSimpleRecoveryMode);

            // AUTO_CLOSE and AUTO_SHRINK should always be off for our databases
            EnsureAutoCloseAndAutoShrinkAreOff();

            // Remove any locks we have from old processes
            DBHelper.ExecuteNonQuery(ConnectionString, "ReleaseLocksByProcessName",
                new SqlParameter("@MachineName", Environment.MachineName),
                new SqlParameter("@ProcessName", Process.GetCurrentProcess().ProcessName));

            // Lock the database from backups until this update is complete. We will not unlock until
            // the complete function is called. If this application crashes then the lock will be held
            // until a backup is done on the same machine, then it will be released.
            AcquireLock(Database, "Update", TimeSpan.FromHours(1));

            // Set our state to processing
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
UPDATE DatabaseMaintenanceInfo 
SET UpgradeStartUTC = GetUTCDate(), 
	UpgradeState = @UpgradeState, 
	UpgradeEndUTC = NULL 
WHERE DatabaseName = @DatabaseName",
                new SqlParameter("@UpgradeState", InstallationStatuses.Processing.ToString()),
                new SqlParameter("@DatabaseName", Database));
        }

        /////////////////////////////////////////////////////////////
        public void UpdateComplete(bool success)
        {
            // Set our state to Completed
            string state = success ? InstallationStatuses.Completed.ToString() : InstallationStatuses.Failed.ToString();
            // Affects only the row that RegisterDatabase inserted during BeginUpdate; if that
            // never ran, no row matches and nothing changes. If this statement throws, ReleaseLock
            // below is skipped and the lock stays until its expiration.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
UPDATE DatabaseMaintenanceInfo 
SET UpgradeEndUTC = GetUTCDate(), 
	UpgradeState = @UpgradeState 
WHERE DatabaseName = @DatabaseName",
                new SqlParameter("@UpgradeState", state),
                new SqlParameter("@DatabaseName", Database));

            // Make sure we unlock
            ReleaseLock();
        }

        /////////////////////////////////////////////////////////////
        public void InstallSiteManagementLocal()
        {
            // This function is called by BeginUpdate. It contains minimal code to verify that SiteManagementLocal has been
            // upgraded. Upgrade the database if necessary

            // Get the version of this assembly
            Assembly entry = System.Reflection.Assembly.GetExecutingAssembly();
            // The version of the assembly containing this code, compared below with the 'Product
            // Version' row in Settings.
            AssemblyName assemblyName = entry.GetName();
            Version currentVersion = assemblyName.Version;

            // Queries go through master because SiteManagement_Local may not exist yet, so they
            // use three-part names to reach its tables.
            SqlConnectionStringBuilder masterBuilder = new SqlConnectionStringBuilder(ConnectionString);
            masterBuilder.InitialCatalog = "Master";

            // Create the database if it doesn't exist
            object found = DBHelper.ExecuteScalar(masterBuilder.ToString(), CommandType.Text,
                String.Format("SELECT Name FROM master.dbo.sysdatabases WHERE name = '{0}'", SiteManagementLocalCatalogName));
            // ExecuteScalar gives null when no row matches, so either null form means the catalog
            // is missing.
            if (found == null || found == DBNull.Value)
            {
                // Creates the catalog with server default options; the tables are added later by
                // UpdateTables.
                DBHelper.ExecuteNonQuery(masterBuilder.ToString(), CommandType.Text,
                    String.Format("CREATE DATABASE {0}", SiteManagementLocalCatalogName));
            }

            // Check the version of SiteManagementLocal. There was a time when this value was not
            // inserted, so a value of null will be treated like a very low version number
            found = DBHelper.ExecuteScalar(masterBuilder.ToString(), CommandType.Text,
                String.Format("SELECT COUNT(*) FROM {0}.INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'Settings'", SiteManagementLocalCatalogName));
            // COUNT(*) comes back as int. Without a Settings table this is a first install, so the
            // version check is skipped and the full update runs.
            if ((int)found > 0)
            {
                string sql = String.Format("SELECT Value FROM {0}.dbo.Settings WHERE Name = 'Product Version'",
                    SiteManagementLocalCatalogName);
                found = DBHelper.ExecuteScalar(masterBuilder.ToString(), CommandType.Text, sql);
                Version databaseVersion = found == null ? new Version(1, 0) : new Version((string)found);

                // If the database is newer than this assembly and this assembly is not a build assembly. Build assemblies 
                // will have a revision number of 0, and will be forced to update the database
                if (databaseVersion > currentVersion && currentVersion.Revision != 0)
                {
                    // We do not have to update the database.
                    return;
                }
            }

            // Update all of the tables, views, stored procedures, etc
            UpdateTables();
            // The order matters: tables are created first because UpdateData writes to
            // DatabaseMaintenanceInfo. The trigger and view steps have empty bodies.
            UpdateTriggers();
            UpdateViews();
            UpdateProcedures();
            UpdateData();

            // Only set the new version if this assembly is not part of the debugger, and it has a valid 
            // revision number.
            if (!Debugger.IsAttached && currentVersion.Revision > 0)
            {
                found = DBHelper.ExecuteScalar(ConnectionString, CommandType.Text, 
                    String.Format("SELECT COALESCE(Value, '1.0.0.0') FROM Settings WHERE Name = '{0}'",
                    "Product Version"));

                // If the value is not set, just insert it
                if (found == null || found == DBNull.Value)
                {
                    // The version is written only when no 'Product Version' row exists.
                    DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                        String.Format("INSERT INTO Settings ([Name], Value) Values ('{0}','{1}')",
                        "Product Version", currentVersion.ToString()));
                }
                else
                {
                    // If the value is set, only update it if the current version is newer
                    Version settingsVersion = new Version((string)found);
                    if (currentVersion > settingsVersion)
                    {
                        DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                            String.Format("UPDATE Settings SET Value = '{0}' WHERE Name = '{1}'",
                            currentVersion.ToString(), "Product Version"));
                    }
                }
            }
        }

        /////////////////////////////////////////////////////////////
        public void ValidateLock()
        {
            // Requires AcquireLock to have run on this instance first.
            if (!_lockUID.HasValue) throw new Exception("No lock exists");

            // Throws unless the lock row still exists for this managed database with that id and
            // has not expired.
            _ValidateLock(ConnectionString, Database, _lockUID.Value);
        }

        /////////////////////////////////////////////////////////////
        internal void EnableReplication()
        {
            // The procedure sets Replicate = 1 on this database's row and on the NovaShared row.
            SqlConnectionStringBuilder smlBuilder = new SqlConnectionStringBuilder(ConnectionString);
            smlBuilder.InitialCatalog = SiteManagementLocalCatalogName;
            DBHelper.ExecuteNonQuery(smlBuilder.ConnectionString, CommandType.StoredProcedure, "EnableReplication",
                new SqlParameter("@DatabaseName", Database));
        }

        /////////////////////////////////////////////////////////////
        public bool SupportUnicode()
        {
            // Treats Unicode as unsupported when the NovaShared database does not provide the
            // answer.
            return SupportUnicode(false);
        }

        /////////////////////////////////////////////////////////////
        public bool SupportUnicode(bool defaultValue)
        {
            // Only the first call probes the server; later calls return the cached result whatever
            // defaultValue they pass.
            if (_supportUnicode == null)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);

                // Users.FirstName in NovaShared is a unique field because it is always
                // populated with data. In 7.0 we added the firstname and lastname fields
                // to NovaShared.
                string sql;
                object val;
                bool infoFound = false;
                // The query runs on the management connection but reads master and NovaShared
                // through three-part names, so it does not depend on the connection's catalog.
                sql = "SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE name = 'NovaShared'";
                val = DBHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
                if ((int)val > 0)
                {
                    sql = "SELECT COUNT(*) FROM NovaShared.INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'Users'";
                    val = DBHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
                    if ((int)val > 0)
                    {
                        // Set once the Users table exists, even if the FirstName column is
                        // missing. In that case val is null, the Equals below is false and the
                        // result is false, not defaultValue.
                        infoFound = true;
                        sql = "SELECT DATA_TYPE FROM NovaShared.INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'FirstName'";
                        val = DBHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql);
                        // The comparison ignores case. nvarchar means Unicode is supported;
                        // varchar or any other type gives false.
                        if ("nvarchar".Equals((string)val, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _supportUnicode = true;
                        }
                        else
                        {
                            _supportUnicode = false;
                        }
                    }
                }

                if (!infoFound)
                {
                    // Reached when NovaShared or its Users table is missing; the caller's default
                    // is cached for all later calls.
                    _supportUnicode = defaultValue;
                }
            }
            return _supportUnicode.Value;
        }

        /////////////////////////////////////////////////////////////
        #region Locks
        
        /////////////////////////////////////////////////////////////
        public static Guid AcquireLock(string connectionString, string databaseName, string operation, TimeSpan timeRequired)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Each static entry point rewrites the catalog, so callers can pass the connection
            // string of any database on the server.
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            // Lock ownership is recorded as this machine and current process, not the caller's.
            return _AcquireLock(builder.ConnectionString, databaseName, operation, Environment.MachineName, timeRequired);
        }

        /////////////////////////////////////////////////////////////
        public static void ReleaseLock(string connectionString, Guid lockUID)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Deletes by id alone; deleting an id that no longer exists changes nothing.
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            _ReleaseLock(builder.ConnectionString, lockUID);
        }

        /////////////////////////////////////////////////////////////
        public static void ReleaseOldLocks(string connectionString)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            // Deletes every lock on this machine whose process name matches, including locks held
            // by another running process with the same executable name.
            _ReleaseOldLocks(builder.ConnectionString, Environment.MachineName, Process.GetCurrentProcess().ProcessName);
        }

        /////////////////////////////////////////////////////////////
        public static void ReleaseCurrentLocks(string connectionString)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            // Narrower than ReleaseOldLocks: only locks recorded with this process's id on this
            // machine.
            _ReleaseCurrentLocks(builder.ConnectionString, Environment.MachineName, Process.GetCurrentProcess().Id);
        }

        /////////////////////////////////////////////////////////////
        public static void ValidateLock(string connectionString, string databaseName, Guid lockUID)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // The catalog is forced to SiteManagement_Local because the Locks table lives there.
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            _ValidateLock(builder.ConnectionString, databaseName, lockUID);
        }

        /////////////////////////////////////////////////////////////
        public static void ExtendLock(string connectionString, Guid lockUID, TimeSpan timeRequired)
        {
            // Update the connection string to ensure that we are using the SiteManagementLocal catalog
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            builder.InitialCatalog = SiteManagementLocalCatalogName;

            // The new expiration is now plus timeRequired; it is not added to the remaining time.
            _ExtendLock(builder.ConnectionString, lockUID, timeRequired);
        }

        /////////////////////////////////////////////////////////////
        static Guid _AcquireLock(string connectionString, string databaseName, string operation, string machine, TimeSpan timeRequired)
        {
            // Delete all expired Locks and then attempt to add our specified lock. This will fail if
            // a conflict with the other locks is detected
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Clear();
            parameterList.Add(new SqlParameter("@DatabaseName", databaseName));
            parameterList.Add(new SqlParameter("@Description", operation));
            // @Machine is taken from Environment.MachineName, so the machine argument does not
            // affect which lock row is written.
            parameterList.Add(new SqlParameter("@Machine", Environment.MachineName));
            parameterList.Add(new SqlParameter("@ProcessName", Process.GetCurrentProcess().ProcessName));
            parameterList.Add(new SqlParameter("@ProcessID", Process.GetCurrentProcess().Id));
            // For example, with timeRequired of 1 hour at 14:00 UTC, the lock expires at 15:00
            // UTC; after that the next AcquireLock for the same database deletes it.
            parameterList.Add(new SqlParameter("@ExpirationUTC", DateTime.UtcNow.Add(timeRequired)));
            object val = null;
            try
            {
                // The procedure first deletes expired locks for this database, then inserts the
                // new row and selects its LockUID by matching machine, process id, description,
                // expiration and database.
                val = DBHelper.ExecuteScalar(connectionString, CommandType.StoredProcedure, "AcquireLock", parameterList.ToArray());
            }
            catch (SqlException ex)
            {
                // 2601 is SQL Server's duplicate key error for a unique index. Here it means an
                // unexpired lock row for the same DatabaseName already exists, so it is reported
                // as an exclusive lock held elsewhere.
                if (ex.Number == 2601)
                {
                    throw new ExclusiveLockException("The database cannot be upgraded at this time because another process has"
                        + " an exclusive lock on the database.", databaseName);
                }
                else
                {
                    // Any other SQL error propagates unchanged.
                    throw;
                }
            }

            // An empty result is treated the same way as the duplicate-key case.
            if (val == null || val == DBNull.Value)
            {
                throw new ExclusiveLockException("The database cannot be upgraded at this time because another process has"
                    + " an exclusive lock on the database.", databaseName);
            }

            // Return the GUID for the specified Lock row
            return (Guid)val;
        }

        /////////////////////////////////////////////////////////////
        static void _ReleaseLock(string connectionString, Guid lockUID)
        {
            // Delete the specifed Lock's row
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Add(new SqlParameter("@LockUID", lockUID));
            // The stored procedure deletes the single row with this LockUID.
            DBHelper.ExecuteNonQuery(connectionString, CommandType.StoredProcedure, "ReleaseLock", parameterList.ToArray());
        }

        /////////////////////////////////////////////////////////////
        static void _ReleaseOldLocks(string connectionString, string machine, string processName)
        {
            // Delete all of the specified processs for this machine
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Add(new SqlParameter("@Machine", machine));
            parameterList.Add(new SqlParameter("@ProcessName", processName));
            // Runs the procedure with no CommandType argument, through the shorter DBHelper
            // overload.
            DBHelper.ExecuteNonQuery(connectionString, "ReleaseLocksByProcessName", parameterList.ToArray());
        }

        /////////////////////////////////////////////////////////////
        static void _ReleaseCurrentLocks(string connectionString, string machine, int processID)
        {
            // Delete all of the specified locks for this machine and processID
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Add(new SqlParameter("@Machine", machine));
            parameterList.Add(new SqlParameter("@ProcessID", processID));
            // Deletes only rows matching both machine and process id, so locks from earlier
            // processes with other ids remain.
            DBHelper.ExecuteNonQuery(connectionString, "ReleaseLocksByProcessID", parameterList.ToArray());
        }

        /////////////////////////////////////////////////////////////
        static void _ValidateLock(string connectionString, string databaseName, Guid lockUID)
        {
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Clear();
            parameterList.Add(new SqlParameter("@DatabaseName", databaseName));
            parameterList.Add(new SqlParameter("@LockUID", lockUID));
            // Both the database and the id must match, so a valid id presented for a different
            // database is rejected as not valid.
            object val = DBHelper.ExecuteScalar(connectionString, CommandType.Text, "SELECT ExpirationUTC FROM Locks WHERE DatabaseName = @DatabaseName AND LockUID = @LockUID", parameterList.ToArray());
            if (val == null || val == DBNull.Value) throw new Exception("The supplied lock is not valid.");

            // Compare the expiration date with the current UTC date. If the value is expired
            // then the lock is not valid
            DateTime expirationDate = (DateTime)val;
            // The value read back has an unspecified Kind, and ToLocalTime treats it as UTC;
            // ToUniversalTime then converts it back, so the comparison is UTC against UTC. For
            // example, an expiration of 10:00 checked at 10:05 UTC throws.
            expirationDate = expirationDate.ToLocalTime();
            if (expirationDate.ToUniversalTime() < DateTime.UtcNow)
            {
                throw new Exception("The supplied lock has expired.");
            }
        }

        /////////////////////////////////////////////////////////////
        static void _ExtendLock(string connectionString, Guid lockUID, TimeSpan timeRequired)
        {
            // The ExtendLock stored procedure will return the ID of the lock that is changed
            List<SqlParameter> parameterList = new List<SqlParameter>();
            parameterList.Add(new SqlParameter("@LockUID", lockUID));
            parameterList.Add(new SqlParameter("@ExpirationUTC", DateTime.UtcNow.Add(timeRequired)));
            // The procedure returns the LockUID only if the row still exists, for example when it
            // has not been deleted as expired by another AcquireLock.
            object val = DBHelper.ExecuteScalar(connectionString, CommandType.StoredProcedure, "ExtendLock", parameterList.ToArray());
            if (val == null || val == DBNull.Value)
            {
                // No database name is available here, so the exception carries an empty one.
                throw new ExclusiveLockException("The lock could not be extended because it is no longer valid.", String.Empty);
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region Helper functions for BeginUpdate
        void RegisterDatabase(bool useSimpleRecoveryMode)
        {
            // Inserts only when the row is missing, so later calls never change an existing row's
            // UseSimpleRecoveryMode; the bool is sent as 1 or 0 for the bit column.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS (SELECT 1 FROM DatabaseMaintenanceInfo WHERE DatabaseName = @DatabaseName)
INSERT INTO DatabaseMaintenanceInfo (DatabaseName, UseSimpleRecoveryMode) Values (@DatabaseName, @UseSimpleRecoveryMode)",
                new SqlParameter("@DatabaseName", Database),
                new SqlParameter("@UseSimpleRecoveryMode", (object)(useSimpleRecoveryMode ? 1 : 0)));
        }

        /// <summary>
        /// Each ALTER runs only when sys.databases reports the option on, so repeated updates skip
        /// the ALTER once the option is off.
        /// </summary>
        void EnsureAutoCloseAndAutoShrinkAreOff()
        {
            // ALTER DATABASE cannot take the name as a parameter, so it is bracket-quoted with ]
            // doubled, for example a]b becomes [a]]b]. sys.databases is server-wide, so the
            // management connection can see the managed database.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, String.Format(@"
IF EXISTS (SELECT 1 FROM sys.databases WHERE is_auto_close_on = 1 AND name = @DatabaseName)
ALTER DATABASE [{0}] SET AUTO_CLOSE OFF WITH NO_WAIT", Database.Replace("]", "]]")),
                new SqlParameter("@DatabaseName", Database));

            // Same pattern as above, for AUTO_SHRINK.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, String.Format(@"
IF EXISTS (SELECT 1 FROM sys.databases WHERE is_auto_shrink_on = 1 AND name = @DatabaseName)
ALTER DATABASE [{0}] SET AUTO_SHRINK OFF WITH NO_WAIT", Database.Replace("]", "]]")),
                new SqlParameter("@DatabaseName", Database));
        }
        #endregion

        /////////////////////////////////////////////////////////////
        #region Update/Installation Helper functions
        void UpdateTables()
        {
            #region DatabaseMaintenanceInfo
            // Every CREATE is guarded by an existence check, so reruns are idempotent. Because the
            // CREATE is skipped for existing tables, columns added later also need their own ALTER
            // blocks, like the one that follows.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'DatabaseMaintenanceInfo')
CREATE TABLE DatabaseMaintenanceInfo(
	DatabaseName VARCHAR(50) PRIMARY KEY NOT NULL,
	BackupStartUTC DateTime NULL, -- Note that this field only applies to database backups, not transaction log backups
	BackupEndUTC DateTime NULL,
	BackupState VARCHAR(50) DEFAULT 'Completed' NOT NULL,
	UpgradeStartUTC DateTime NULL,
	UpgradeEndUTC DateTime NULL,
	UpgradeState VARCHAR(50) DEFAULT 'Completed' NOT NULL,
	UseSimpleRecoveryMode bit DEFAULT 1 NOT NULL, -- Our products databases should set this to 0
	RunMaintenanceJobs bit DEFAULT 1 NOT NULL,
	CreatedUTC DateTime DEFAULT GetUTCDate() NOT NULL,
	Replicate bit DEFAULT 0 NOT NULL,
	NewChainRequested bit DEFAULT 0 NOT NULL)");
            // Replicate is in the CREATE for new installs; this ALTER adds it to tables created
            // without it.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DatabaseMaintenanceInfo' AND COLUMN_NAME = 'Replicate')
ALTER TABLE DatabaseMaintenanceInfo ADD Replicate bit DEFAULT 0 NOT NULL");
            #endregion

            #region Backups
            // FileName is the key, so a backup file can be recorded only once.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'Backups')
CREATE TABLE Backups (
	FileName VARCHAR(500) PRIMARY KEY NOT NULL,
	ChainID INT NOT NULL,
	DatabaseName VARCHAR(50) NOT NULL,
	Type VARCHAR(25) NOT NULL,
	BackupSize BigInt NOT NULL,
    IsValid Bit NULL,
	IsCurrent Bit DEFAULT 1 NOT NULL,
	IsUploadTransactionLogRoot Bit DEFAULT 0 NOT NULL,
	CreatedUTC DateTime DEFAULT GetUTCDate() NOT NULL,
	DeletionDate DateTime NULL)");
            // Removes upload columns from Backups tables that still have them; upload times are
            // stored in ArchivedFiles instead.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Backups' AND COLUMN_NAME = 'UploadStartUTC')
ALTER TABLE Backups DROP COLUMN UploadStartUTC");
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Backups' AND COLUMN_NAME = 'UploadCompleteUTC')
ALTER TABLE Backups DROP COLUMN UploadCompleteUTC");
            #endregion

            #region MaintenanceOperations
            // One row per maintenance run per database; EndUTC and Success stay null until the run
            // records its outcome.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'MaintenanceOperations')
CREATE TABLE MaintenanceOperations (
	OperationID INT IDENTITY PRIMARY KEY NOT NULL,
	DatabaseName VARCHAR(50) NOT NULL,
	StartUTC DateTime DEFAULT GetUtcDate() NOT NULL,
	EndUTC DateTime NULL,
	Success bit NULL,
	Actions VARCHAR(1000) NULL)");
            #endregion

            #region Locks
            // The primary key is nonclustered so the table's clustered index can be the unique
            // DatabaseName index created below.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'Locks')
CREATE TABLE Locks (
	LockUID UniqueIdentifier NOT NULL DEFAULT NewID() CONSTRAINT PK_Locks PRIMARY KEY NONCLUSTERED,
	DatabaseName VARCHAR(50) NOT NULL,
	Machine VARCHAR(50) NOT NULL,
	ProcessName VARCHAR(255) NOT NULL,
	ProcessID INT NOT NULL,
	StartUTC DateTime DEFAULT GetUtcDate() NOT NULL,
	ExpirationUTC DateTime NOT NULL,
	Description VARCHAR(1000) NOT NULL)");
            #endregion

            #region Settings
            // The nonclustered key leaves the clustered slot for the unique Name index below,
            // which the 'Product Version' lookups rely on.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'Settings')
CREATE TABLE Settings (
    SettingID int IDENTITY (1, 1) NOT NULL ,
    Name varchar(255) NOT NULL,
    Value varchar(2000) NULL,
    CreatedOnDate datetime DEFAULT GetDate() NOT NULL,
    LastUpdateDate datetime DEFAULT GetDate() NOT NULL,
    CONSTRAINT PK_SML_Settings PRIMARY KEY NONCLUSTERED (SettingID))");
            #endregion

            #region ArchivedFiles
            // Tracks upload start and end per file; a null UploadEndUTC marks an upload that has
            // not finished.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE Table_Name = 'ArchivedFiles')
CREATE TABLE ArchivedFiles (
	FileName VARCHAR(500) PRIMARY KEY NOT NULL,
	UploadStartUTC DateTime NOT NULL DEFAULT GETUTCDATE(),
	UploadEndUTC DateTime NULL)");
            #endregion

            #region Alters

            // Covers DatabaseMaintenanceInfo tables created before NewChainRequested was part of
            // the CREATE.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DatabaseMaintenanceInfo' AND COLUMN_NAME = 'NewChainRequested')
ALTER TABLE DatabaseMaintenanceInfo ADD NewChainRequested bit DEFAULT 0 NOT NULL");
            #endregion

            #region Foreign Keys

            // Links Backups.DatabaseName to DatabaseMaintenanceInfo with Cascade for both delete
            // and update, so removing or renaming a registered database carries over to its backup
            // rows.
            ForeignKeySqlHelper helper = new ForeignKeySqlHelper("Backups", "DatabaseMaintenanceInfo", "DatabaseName");
            helper.DeleteOption = ForeignKeySqlHelper.CascadeOptions.Cascade;
            helper.UpdateOption = ForeignKeySqlHelper.CascadeOptions.Cascade;
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, helper.ToSql());

            // Same Cascade link for MaintenanceOperations rows.
            helper = new ForeignKeySqlHelper("MaintenanceOperations", "DatabaseMaintenanceInfo", "DatabaseName");
            helper.DeleteOption = ForeignKeySqlHelper.CascadeOptions.Cascade;
            helper.UpdateOption = ForeignKeySqlHelper.CascadeOptions.Cascade;
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, helper.ToSql());
            #endregion

            #region Indexes
            // This unique DatabaseName index allows only one lock row per database; a second
            // insert is what produces error 2601 in _AcquireLock.
            IndexSqlHelper indexHelper = new IndexSqlHelper("SML_Locks_DatabaseName_UniqueIdx", "Locks", new string[] { "DatabaseName" });
            indexHelper.Unique = true;
            indexHelper.Clustered = true;
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, indexHelper.ToSql());

            // Keeps setting names unique, so the 'Product Version' lookups return at most one row.
            indexHelper = new IndexSqlHelper("SML_Settings_Name_UniqueIdx", "Settings", new string[] { "Name" });
            indexHelper.Unique = true;
            indexHelper.Clustered = true;
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, indexHelper.ToSql());
            #endregion

            #region Columns

            // Existing rows receive the default of 14.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DatabaseMaintenanceInfo' AND COLUMN_NAME = 'DaysToStoreFullBackups')
ALTER TABLE DatabaseMaintenanceInfo ADD DaysToStoreFullBackups INT DEFAULT 14 NOT NULL");

            // Nullable, so existing rows are left without a restore point.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, @"
IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'DatabaseMaintenanceInfo' AND COLUMN_NAME = 'RestorePoint')
ALTER TABLE DatabaseMaintenanceInfo ADD RestorePoint NVARCHAR(510) NULL");

            #endregion
        }

        /////////////////////////////////////////////////////////////
        void UpdateTriggers()
        {

        }

        /////////////////////////////////////////////////////////////
        void UpdateViews()
        {

        }

        /////////////////////////////////////////////////////////////
        void UpdateProcedures()
        {
            // This list contains procedures that can be added automatically based on
            // a string contianing the definition
            Dictionary<string, string> procedureDefinitions = new Dictionary<string, string>();

            // These definitions are used by multiple applications
            procedureDefinitions["AcquireLock"] = @"
    @DatabaseName VARCHAR(50),
    @Description VARCHAR(1000),
	@Machine VARCHAR(50),
	@ProcessName VARCHAR(255),
	@ProcessID INT,
	@ExpirationUTC DateTime
AS
SET NOCOUNT ON;
	DELETE FROM Locks WHERE ExpirationUTC < GetUtcDate() AND DatabaseName = @DatabaseName

	INSERT INTO Locks (DatabaseName, Machine, ProcessName, ProcessID, ExpirationUTC, Description)
	VALUES (@DatabaseName, @Machine, @ProcessName, @ProcessID, @ExpirationUtc, @Description)

	SELECT LockUID FROM Locks 
	WHERE Machine = @Machine
	  AND ProcessID = @ProcessID
	  AND Description = @Description
	  AND ExpirationUTC = @ExpirationUTC
	  AND DatabaseName = @DatabaseName";

            // Deletes by id alone, without checking the database or owner.
            procedureDefinitions["ReleaseLock"] = @"
    @LockUID UniqueIdentifier
AS
SET NOCOUNT ON;
DELETE FROM Locks WHERE LockUID = @LockUID";

            // The SELECT returns a row only if the lock still exists, which _ExtendLock checks to
            // detect a lock that was already released or deleted.
            procedureDefinitions["ExtendLock"] = @"
    @LockUID UniqueIdentifier,
	@ExpirationUTC DateTime
AS
SET NOCOUNT ON;
UPDATE Locks SET ExpirationUTC = @ExpirationUTC WHERE LockUID = @LockUID
SELECT LockUID FROM Locks WHERE LockUID = @LockUID";

            // Called by BeginUpdate and ReleaseOldLocks to clear locks left by earlier runs of the
            // same program on this machine.
            procedureDefinitions["ReleaseLocksByProcessName"] = @"
	@Machine VARCHAR(50),
	@ProcessName VARCHAR(255)
AS
SET NOCOUNT ON;
DELETE FROM Locks WHERE Machine = @Machine AND ProcessName = @ProcessName";

            // Called by ReleaseCurrentLocks with this process's id.
            procedureDefinitions["ReleaseLocksByProcessID"] = @"
	@Machine VARCHAR(50),
	@ProcessID VARCHAR(255)
AS
SET NOCOUNT ON;
DELETE FROM Locks WHERE Machine = @Machine AND ProcessID = @ProcessID";

            // Always turns on replication for NovaShared as well as the database passed in.
            procedureDefinitions["EnableReplication"] = @"
    @DatabaseName VARCHAR(100)
AS
SET NOCOUNT ON;
UPDATE DatabaseMaintenanceInfo SET Replicate = 1 WHERE DatabaseName IN ('NovaShared', @DatabaseName)";

            // Each parameter passed as NULL disables its filter; FileName uses LIKE so callers may
            // pass wildcard patterns. Results are ordered newest first.
            procedureDefinitions["BackupsSelect"] = @"
	@FileName VARCHAR(500),
	@ChainID int,
	@DatabaseName VARCHAR(50),
	@Type  VARCHAR(25),
	@IsCurrent BIT,
	@MaxCreated DATETIME,
	@MinCreated DATETIME,
	@MaxDeletion DATETIME,
	@IsTransactionLogRoot BIT
AS
SET NOCOUNT ON;
	
SELECT *
FROM Backups 
WHERE (@FileName IS NULL OR FileName LIKE @FileName)
AND (@ChainID IS NULL OR ChainID = @ChainID)
AND (@DatabaseName IS NULL OR DatabaseName = @DatabaseName)
AND (@Type IS NULL OR Type = @Type)
AND (@IsCurrent IS NULL OR IsCurrent = @IsCurrent)
AND (@MaxCreated IS NULL OR CreatedUTC < @MaxCreated)
AND (@MinCreated IS NULL OR CreatedUTC > @MinCreated)
AND (@MaxDeletion IS NULL OR DeletionDate < @MaxDeletion)
AND (@IsTransactionLogRoot IS NULL OR IsUploadTransactionLogRoot = @IsTransactionLogRoot)
ORDER BY CreatedUTC DESC";

            // Iterate through the procedure names and drop/create all that have been included
            foreach (string procedureName in procedureDefinitions.Keys)
            {
                // Each listed procedure is dropped and recreated on every update run, so edits to
                // the definitions above take effect the next time the update runs.
                DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, String.Format(@"
IF EXISTS (SELECT 1 FROM information_schema.routines WHERE routine_name = '{0}' AND routine_type = 'PROCEDURE')
    DROP PROCEDURE {0}", procedureName));

                // The dictionary key becomes the procedure name, and the value supplies the
                // parameter list and body after it.
                DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, String.Format(@"
CREATE PROCEDURE {0} 
{1}", procedureName, procedureDefinitions[procedureName]));
            }
        }

        /// <summary>
        /// Runs on every update that is not skipped by the version check, so it resets this
        /// database's flag each time.
        /// </summary>
        void UpdateData()
        {
            // Sets Replicate to 0 for one named database, undoing any EnableReplication call for
            // it.
            DBHelper.ExecuteNonQuery(ConnectionString, CommandType.Text, "UPDATE SiteManagement_Local.dbo.DatabaseMaintenanceInfo SET Replicate = 0 WHERE DatabaseName = 'NovaPACS_715'");
        }
        #endregion
    }
}
