/*
 * Sends each database call to a PostgreSQL helper or a SQL Server helper, chosen on every call by
 * `ConnectionStringHelper.IsPostgreSQL` on the connection string. All members are static and hold
 * no state. Shorter overloads forward to the fullest overload with a null parameter list. When a
 * call throws, the exception gets a "command" entry holding the procedure name or command text,
 * and is then rethrown unchanged. Typed parameters are cast to the chosen provider's own parameter
 * class, so callers must build parameters that match the target database.
 */
using System;
using System.Data;
using System.Linq;
using Meltavex.Common.Configuration;
using Meltavex.Common.Data.Helpers;

namespace Meltavex.Common.Data
{
    public class DBHelper
    {
        /// <summary>
        /// The private constructor stops callers from creating instances, so the class is used only
        /// through its static methods.
        /// </summary>
        private DBHelper()
        {
        }

        public static int ExecuteNonQuery(string connectionString, string spName)
        {
            // The null literal binds to the params array itself, not to a one-element array, so
            // the helper receives a null `parameterValues`.
            return ExecuteNonQuery(connectionString, spName, null);
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            try
            {
                // The provider check is made on every call, so one process can use both database
                // kinds at once through different connection strings.
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    return PgSqlHelper.ExecuteNonQuery(connectionString, spName, parameterValues);
                }

                return SqlHelper.ExecuteNonQuery(connectionString, spName, parameterValues);
            }
            catch (Exception exception)
            {
                // If the exception already has a "command" entry, the indexer overwrites it. The
                // bare `throw` keeps the original exception type and stack trace, so callers see
                // the provider's own error with the command name added.
                exception.Data["command"] = spName;
                throw;
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText,
            params IDataParameter[] commandParameters)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    // A null or empty array uses the provider overload that takes no parameters.
                    // Only a non-empty array goes through the cast helper, so the cast cannot fail
                    // on an empty list.
                    return commandParameters == null || commandParameters.Length == 0
                        ? PgSqlHelper.ExecuteNonQuery(connectionString, commandType, commandText)
                        : PgSqlHelper.ExecuteNonQuery(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
                }

                return commandParameters == null || commandParameters.Length == 0
                    ? SqlHelper.ExecuteNonQuery(connectionString, commandType, commandText)
                    : SqlHelper.ExecuteNonQuery(connectionString, commandType, commandText, ToSqlParameters(commandParameters));
            }
            catch (Exception exception)
            {
                exception.Data["command"] = commandText;
                throw;
            }
        }

        public static DataSet ExecuteDataset(string connectionString, string spName)
        {
            return ExecuteDataset(connectionString, spName, null);
        }

        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    return PgSqlHelper.ExecuteDataset(connectionString, spName, parameterValues);
                }

                return SqlHelper.ExecuteDataset(connectionString, spName, parameterValues);
            }
            catch (Exception exception)
            {
                exception.Data["command"] = spName;
                throw;
            }
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            // Here null binds as a null `IDataParameter[]`, so the full overload takes its
            // no-parameter branch.
            return ExecuteDataset(connectionString, commandType, commandText, null);
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText,
            params IDataParameter[] commandParameters)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    return commandParameters == null || commandParameters.Length == 0
                        ? PgSqlHelper.ExecuteDataset(connectionString, commandType, commandText)
                        : PgSqlHelper.ExecuteDataset(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
                }

                // When the connection string is not recognised as PostgreSQL, the call falls
                // through to SQL Server.
                return commandParameters == null || commandParameters.Length == 0
                    ? SqlHelper.ExecuteDataset(connectionString, commandType, commandText)
                    : SqlHelper.ExecuteDataset(connectionString, commandType, commandText, ToSqlParameters(commandParameters));
            }
            catch (Exception exception)
            {
                exception.Data["command"] = commandText;
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, string spName)
        {
            return ExecuteScalar(connectionString, spName, null);
        }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    return PgSqlHelper.ExecuteScalar(connectionString, spName, parameterValues);
                }

                return SqlHelper.ExecuteScalar(connectionString, spName, parameterValues);
            }
            catch (Exception exception)
            {
                exception.Data["command"] = spName;
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText)
        {
            return ExecuteScalar(connectionString, commandType, commandText, null);
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText,
            params IDataParameter[] commandParameters)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    return commandParameters == null || commandParameters.Length == 0
                        ? PgSqlHelper.ExecuteScalar(connectionString, commandType, commandText)
                        : PgSqlHelper.ExecuteScalar(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
                }

                return commandParameters == null || commandParameters.Length == 0
                    ? SqlHelper.ExecuteScalar(connectionString, commandType, commandText)
                    : SqlHelper.ExecuteScalar(connectionString, commandType, commandText, ToSqlParameters(commandParameters));
            }
            catch (Exception exception)
            {
                exception.Data["command"] = commandText;
                throw;
            }
        }

        /// <summary>
        /// Nothing is returned; the results are loaded into the `dataSet` the caller passes in,
        /// under the given table names.
        /// </summary>
        public static void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames)
        {
            FillDataset(connectionString, spName, dataSet, tableNames, null);
        }

        public static void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames,
            params object[] parameterValues)
        {
            try
            {
                if (ConnectionStringHelper.IsPostgreSQL(connectionString))
                {
                    // The if/else replaces the early return used elsewhere because this method
                    // returns void; the error tagging in the catch block works the same way.
                    PgSqlHelper.FillDataset(connectionString, spName, dataSet, tableNames, parameterValues);
                }
                else
                {
                    SqlHelper.FillDataset(connectionString, spName, dataSet, tableNames, parameterValues);
                }
            }
            catch (Exception exception)
            {
                exception.Data["command"] = spName;
                throw;
            }
        }

        public static DateTime GetCurrentTimestamp(string connectionString)
        {
            // The PostgreSQL branch sits outside any try block and does not go through
            // `ExecuteScalar`, so its failures get no "command" entry.
            if (ConnectionStringHelper.IsPostgreSQL(connectionString))
            {
                // An instance is created because the timestamp query is reached through the
                // `IDbHelper` interface rather than a static method.
                IDbHelper helper = new PgSqlHelper();
                return helper.GetCurrentTimestamp(connectionString);
            }

            // `GetDate()` is SQL Server's function for the database server's current local date
            // and time.
            string sql = "select GetDate()";
            // Going through `ExecuteScalar` means a failure here is tagged with this SQL text. A
            // result that is not a `DateTime`, such as `DBNull`, makes the unboxing cast throw
            // `InvalidCastException`.
            return (DateTime)ExecuteScalar(connectionString, CommandType.Text, sql);
        }

        private static System.Data.SqlClient.SqlParameter[] ToSqlParameters(IDataParameter[] parameters)
        {
            if (parameters == null)
                return null;
            // Each element is cast directly rather than converted. Any element that is not a
            // `SqlParameter` throws `InvalidCastException`, which the calling method tags and
            // rethrows. A null element passes through as null.
            return parameters.Select(p => (System.Data.SqlClient.SqlParameter)p).ToArray();
        }

        private static Devart.Data.PostgreSql.PgSqlParameter[] ToPgSqlParameters(IDataParameter[] parameters)
        {
            if (parameters == null)
                return null;
            // The same rule applies for the Devart PostgreSQL provider: every element must already
            // be a `PgSqlParameter`, or the cast throws.
            return parameters.Select(p => (Devart.Data.PostgreSql.PgSqlParameter)p).ToArray();
        }
    }
}
