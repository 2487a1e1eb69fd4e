using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using Devart.Data.PostgreSql;
using Meltavex.Data.SiteManagement;
using Meltavex.SiteManagement.Data;

namespace Meltavex.Common.Data {
    /// <summary>
    /// An abstract base class for a class that performs processes that must be executed after install.  This base class
    /// will handle the tasks that do not have to be specified in a sql script. These tasks may be "signalled" from
    /// an install script (see <see cref="Meltavex.Data.SiteManagement.SiteManagementHelper.SignalPostInstallTask"/>).
    /// </summary>
    public abstract class PgSqlDatabasePostInstallProcessor : MarshalByRefObject {
        /// <summary>
        /// Gets the name of the schema where the processor should perform its work.
        /// </summary>
        /// <value>The schema name.</value>
        protected abstract string SchemaName { get; }

        /// <summary>
        /// Gets the connection string of the database that the processor should use.
        /// </summary>
        /// <value>The connection string.</value>
        protected abstract string ConnectionString { get; }

        /// <summary>
        /// The event is raised synchronously on the caller's thread, and only when at least one
        /// handler is attached.
        /// </summary>
        public event EventHandler<ProgressionEventArgs2> ProgressNotification;
        protected virtual void Notify(string message) {
            if (ProgressNotification != null) {
                ProgressNotification.Invoke(this, new ProgressionEventArgs2(message));
            }
        }

        /// <summary>
        /// Runs all the processes necessary to perform the operations that are to be run after new database tables are rebuilt.
        /// This includes <see cref="ProcessPostponedOperations"/> and <see cref="DoCustomProcesses"/>.
        /// </summary>
        public void Process() {
            // The signalled tasks run before the custom processes, so overrides can rely on their
            // results.
            ProcessPostponedOperations();
            DoCustomProcesses();
        }

        /// <summary>
        /// Override this method to perform the custom operations related to rebuilding of the database. This method
        /// is invoked after the postponed operations when the <see cref="Process"/> method is called.
        /// </summary>
        public virtual void DoCustomProcesses() {
            //By default the base implementation does nothing.
        }

        /// <summary>
        /// Checks for the post-install tasks that were signalled and attempts to perform them.
        /// </summary>
        public virtual void ProcessPostponedOperations() {
            SiteManagementHelper siteManagementHelper = new SiteManagementHelper(this.ConnectionString);
            // Each task is marked started before its check and marked complete after it. If a
            // check or the SQL throws, the loop stops and that task is left started but not
            // complete.
            foreach (PostProcessTask task in siteManagementHelper.GetPostProcessTasks(this.SchemaName)) {
                siteManagementHelper.MarkTaskAsStarted(task);
                // The check query has to return a boolean. A NULL or non-boolean result makes the
                // cast throw.
                if ((bool)this.ExecuteScalar(this.ConnectionString, task.CheckShouldPerformSql, TimeSpan.FromSeconds(30))) {
                    // Task SQL may run for as long as one day.
                    this.ExecuteNonQuery(this.ConnectionString, task.SqlToExecute, TimeSpan.FromDays(1));
                }
                siteManagementHelper.MarkTaskAsComplete(task);
            }
        }

        /// <summary>
        /// Executes an SQL command with no return value for a default 30 seconds.
        /// </summary>
        /// <param name="sql">The SQL statement to execute</param>
        protected object ExecuteNonQuery(string sql) {
            return this.ExecuteNonQuery(sql, TimeSpan.FromSeconds(30));
        }
        /// <summary>
        /// Executes an SQL command with no return value.
        /// </summary>
        /// <param name="sql">The SQL statement to execute</param>
        /// <param name="timeOut">The command timeout value.</param>
        protected object ExecuteNonQuery(string sql, TimeSpan timeOut) {
            return this.ExecuteNonQuery(this.ConnectionString, sql, timeOut);
        }
        private object ExecuteNonQuery(string connectionString, string sql, TimeSpan timeOut) {
            using (PgSqlConnection connection = new PgSqlConnection(connectionString)) {
                connection.Open();
                using (PgSqlCommand cmd = new PgSqlCommand(sql, connection)) {
                    // The timeout is truncated to whole seconds. For example, 1.9 seconds becomes
                    // 1, and a TimeSpan under one second becomes 0.
                    cmd.CommandTimeout = (int)timeOut.TotalSeconds;
                    cmd.CommandType = System.Data.CommandType.Text;
                    try {
                        return cmd.ExecuteNonQuery();
                    } catch (Exception exception) {
                        // The SQL text is stored in Exception.Data so callers can see which
                        // statement failed. The rethrow keeps the stack trace.
                        exception.Data["command"] = sql;
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Executes an SQL statement with a default 30 second timeout.
        /// </summary>
        /// <param name="sql">The SQL statement to execute.</param>
        /// <returns>The result of the SQL statement</returns>
        protected object ExecuteScalar(string sql) {
            return this.ExecuteScalar(this.ConnectionString, sql, TimeSpan.FromSeconds(30));
        }
        /// <summary>
        /// Executes an SQL statement and return the first value in the first record of the
        /// returned record set.
        /// </summary>
        /// <param name="sql">The SQL statement to execute.</param>
        /// <param name="timeOut">The command timeout value</param>
        /// <returns>The result of the SQL statement</returns>
        protected object ExecuteScalar(string sql, TimeSpan timeOut) {
            return this.ExecuteScalar(this.ConnectionString, sql, timeOut);
        }
        private object ExecuteScalar(string connectionString, string sql, TimeSpan timeOut) {
            using (PgSqlConnection connection = new PgSqlConnection(connectionString)) {
                connection.Open();
                using (PgSqlCommand cmd = new PgSqlCommand(sql, connection)) {
                    cmd.CommandTimeout = (int)timeOut.TotalSeconds;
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
        /// Creates an index in a database using the definition 
        /// specified in the <see cref="PgSqlDatabaseInstaller.IndexSqlHelper"/> class
        /// </summary>
        /// <param name="indexHelper">An <see cref="PgSqlDatabaseInstaller.IndexSqlHelper"/> that provides information
        /// on the index to create.
        /// </param>
        protected void CreateIndex(PgSqlDatabaseInstaller.IndexSqlHelper indexHelper) {
            this.CreateIndex(indexHelper, TimeSpan.FromSeconds(30));
        }
        /// <summary>
        /// Creates an index in a database using the definition 
        /// specified in the <see cref="PgSqlDatabaseInstaller.IndexSqlHelper"/> class
        /// </summary>
        /// <param name="indexHelper">An <see cref="PgSqlDatabaseInstaller.IndexSqlHelper"/> that provides information
        /// on the index to create.
        /// </param>
        /// <param name="timeOut">The value to assign to the command timeout.</param>
        protected void CreateIndex(PgSqlDatabaseInstaller.IndexSqlHelper indexHelper, TimeSpan timeOut) {
            // The index is created only when the existence query returns false. That query always
            // uses the 30-second default timeout, whatever timeOut is passed.
            if ((bool)this.ExecuteScalar(indexHelper.GetObjectExistsSql()))
                return;
            this.ExecuteNonQuery(indexHelper.ToSql(), timeOut);
        }
    }
}
