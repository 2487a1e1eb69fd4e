/*
 * Prompts at the console for a password, merges it with a given user name into the configured
 * connection string, and retries until a test connection opens or the user declines.
 * OverrideConnectionString drives the loop and calls TestConnectionString, which opens either a
 * PostgreSQL or a SQL Server connection depending on the string. A working string is passed to
 * ProductSettings.OverrideConnectionString, and a refusal is reported through the userAborted out
 * parameter.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.Common;

using Meltavex.Common.Configuration;
using System.Data.SqlClient;
using Devart.Data.PostgreSql;

namespace Meltavex.Data.Helper
{
    /// <summary>
    /// This type helps functionality related to console behavior.
    /// </summary>
    public class ConsoleHelper
    {
        /// <summary>
        /// This method lets the caller override the user name, but prompts for password.
        /// </summary>
        /// <param name="userName">The user name to use.</param>
        public void OverrideConnectionString(string userName, out bool userAborted)
        {
            // Cleared first so that the successful exit, which only breaks out of the loop,
            // reports no abort.
            userAborted = false;

            while (true)
            {
                Console.Write("Password: ");

                var passwordBuilder = new StringBuilder();
                while (true)
                {
                    // Passing true keeps keys from echoing, so the password stays hidden.
                    var consoleKeyInfo = Console.ReadKey(true);

                    if ((consoleKeyInfo.KeyChar == '\n') || (consoleKeyInfo.KeyChar == '\r'))
                        break;

                    passwordBuilder.Append(consoleKeyInfo.KeyChar);
                }

                Console.WriteLine();

                var connectionStringBuilder = new DbConnectionStringBuilder();
                // Starting from the configured string keeps all its other settings; the
                // assignments below add or replace only the credential keys.
                connectionStringBuilder.ConnectionString = ProductSettings.Current.ConnectionString;
                connectionStringBuilder["integrated security"] = false;
                connectionStringBuilder["User Id"] = userName;
                connectionStringBuilder["Password"] = passwordBuilder.ToString();

                // On success the string is installed and the outer loop ends; on failure the test
                // has already printed the error.
                if (TestConnectionString(connectionStringBuilder.ConnectionString))
                {
                    ProductSettings.OverrideConnectionString(connectionStringBuilder.ConnectionString);
                    break;
                }

                Console.Write("Retry? (Y or N): ");
                // Any key other than y or n is ignored and read again.
                while (true)
                {
                    var consoleKeyInfo = Console.ReadKey(true);

                    if ((consoleKeyInfo.KeyChar == 'y') || (consoleKeyInfo.KeyChar == 'Y'))
                    {
                        Console.WriteLine();
                        break;
                    }

                    if ((consoleKeyInfo.KeyChar == 'n') || (consoleKeyInfo.KeyChar == 'N'))
                    {
                        // Returning here leaves the stored connection string untouched.
                        userAborted = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This method test the connection string provided.  
        /// </summary>
        /// <returns>True if the string is valid.</returns>
        private bool TestConnectionString(string connectionString)
        {
            Exception connectionException = null;

            // The provider is picked from the string itself, and only that provider's own
            // exception type is caught, so other failures propagate.
            if (ConnectionStringHelper.IsPostgreSQL(connectionString))
            {
                using (var postgreSQLConnection = new PgSqlConnection(connectionString))
                {
                    try
                    {
                        postgreSQLConnection.Open();
                        return true;
                    }
                    catch (PgSqlException ex)
                    {
                        connectionException = ex;
                    }
                }
            }
            else
            {
                using (var sqlConnection = new SqlConnection(connectionString))
                {
                    
                    try
                    {
                        sqlConnection.Open();
                        return true;
                    }
                    catch (SqlException ex)
                    {
                        connectionException = ex;
                    }
                    
                }
            }

            // Reaching here means Open threw, so the message is printed and false is returned.
            if (connectionException != null)
                Console.WriteLine("Database connection error: " + connectionException.Message);

            return connectionException == null;
        }
    }
}
