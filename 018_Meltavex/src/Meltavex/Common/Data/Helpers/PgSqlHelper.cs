/*
 * Runs one command per call against PostgreSQL through dotConnect. Every path opens a fresh
 * PgSqlConnection, builds a PgSqlCommand through CreateCommand, and disposes both before
 * returning. Stored-procedure overloads take bare values that ToParameters turns into positional
 * parameters. The explicit IDbHelper members forward to the static ones, casting IDataParameter
 * arrays to PgSqlParameter. Dataset reads go through Fill, which names each result set's table,
 * and ConfigureDbProviderFactory separately registers the provider in the process's configuration.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Devart.Data.PostgreSql;

namespace Meltavex.Common.Data.Helpers
{
	/// <summary>
	/// Runs commands against PostgreSQL, each on a connection of its own. The static members serve
	/// callers that know the store is PostgreSQL; an instance serves callers that use IDbHelper.
	/// </summary>
	public class PgSqlHelper : IDbHelper
	{
		private const string ProviderInvariantName = "Devart.Data.PostgreSql";

		/// <summary>
		/// Registers the PostgreSQL provider with DbProviderFactories, so that code which asks for
		/// the provider by its invariant name can be given one.
		/// </summary>
		public static void ConfigureDbProviderFactory()
		{
			// The system.data section is read as a DataSet whose DbProviderFactories table lists
			// the registered providers, and adding a row registers this one for the process.
			var systemData = (DataSet)ConfigurationManager.GetSection("system.data");
			var factories = systemData.Tables["DbProviderFactories"];
			// A row already carrying the invariant name is left alone, so repeated calls add
			// nothing.
			if (factories.Rows.Cast<DataRow>().Any(r => ProviderInvariantName.Equals(r["InvariantName"])))
				return;

			// Columns in order: name, description, invariant name, assembly-qualified factory
			// type.
			factories.Rows.Add("dotConnect for PostgreSQL", "Data provider for PostgreSQL", ProviderInvariantName,
				typeof(PgSqlProviderFactory).AssemblyQualifiedName);
		}

		#region "ExecuteNonQuery" Methods
		public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
		{
			// A null parameterValues array stays null through ToParameters, so the procedure is
			// called with no parameters.
			return ExecuteNonQuery(connectionString, CommandType.StoredProcedure, spName, ToParameters(parameterValues));
		}

		public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params PgSqlParameter[] commandParameters)
		{
			// Each call has its own connection, opened here and closed by the using, so no
			// transaction or session state carries from one call to the next.
			using (PgSqlConnection connection = new PgSqlConnection(connectionString))
			{
				connection.Open();
				using (PgSqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				{
					return command.ExecuteNonQuery();
				}
			}
		}
		#endregion

		#region "ExecuteDataSet" Methods
		public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
		{
			return ExecuteDataset(connectionString, CommandType.StoredProcedure, spName, ToParameters(parameterValues));
		}

		public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params PgSqlParameter[] commandParameters)
		{
			DataSet dataSet = new DataSet();
			// tableNames is null here, so the result sets land in Table, Table1 and so on.
			Fill(connectionString, commandType, commandText, dataSet, null, commandParameters);
			return dataSet;
		}
		#endregion

		#region "ExecuteScalar" Methods
		public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
		{
			return ExecuteScalar(connectionString, CommandType.StoredProcedure, spName, ToParameters(parameterValues));
		}

		public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params PgSqlParameter[] commandParameters)
		{
			using (PgSqlConnection connection = new PgSqlConnection(connectionString))
			{
				connection.Open();
				using (PgSqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				{
					// This is the first column of the first row, or null when the command returns
					// no rows.
					return command.ExecuteScalar();
				}
			}
		}
		#endregion

		#region "FillDataset" Methods
		public static void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames, params object[] parameterValues)
		{
			Fill(connectionString, CommandType.StoredProcedure, spName, dataSet, tableNames, ToParameters(parameterValues));
		}
		#endregion

		#region "Timestamp" Methods
		DateTime IDbHelper.GetCurrentTimestamp(string connectionString)
		{
			// The server's clock, not the client's, is read as a timestamp without time zone and
			// unboxed straight to DateTime.
			return (DateTime)ExecuteScalar(connectionString, CommandType.Text, "SELECT LOCALTIMESTAMP");
		}
		#endregion

		#region IDbHelper
		int IDbHelper.ExecuteNonQuery(string connectionString, string spName)
		{
			// Passing null makes the params array itself null, which ToParameters and
			// CreateCommand both pass through as no parameters.
			return ExecuteNonQuery(connectionString, spName, null);
		}

		int IDbHelper.ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
		{
			return ExecuteNonQuery(connectionString, spName, parameterValues);
		}

		int IDbHelper.ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			// Every element must really be a PgSqlParameter, because the cast in ToPgSqlParameters
			// throws InvalidCastException for any other IDataParameter.
			return ExecuteNonQuery(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
		}

		DataSet IDbHelper.ExecuteDataset(string connectionString, string spName)
		{
			return ExecuteDataset(connectionString, spName, null);
		}

		DataSet IDbHelper.ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
		{
			return ExecuteDataset(connectionString, spName, parameterValues);
		}

		DataSet IDbHelper.ExecuteDataset(string connectionString, CommandType commandType, string commandText)
		{
			// Omitting the params argument gives an empty array, which adds no parameters.
			return ExecuteDataset(connectionString, commandType, commandText);
		}

		DataSet IDbHelper.ExecuteDataset(string connectionString, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteDataset(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
		}

		object IDbHelper.ExecuteScalar(string connectionString, string spName)
		{
			return ExecuteScalar(connectionString, spName, null);
		}

		object IDbHelper.ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
		{
			return ExecuteScalar(connectionString, spName, parameterValues);
		}

		object IDbHelper.ExecuteScalar(string connectionString, CommandType commandType, string commandText)
		{
			return ExecuteScalar(connectionString, commandType, commandText);
		}

		object IDbHelper.ExecuteScalar(string connectionString, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteScalar(connectionString, commandType, commandText, ToPgSqlParameters(commandParameters));
		}

		void IDbHelper.FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames)
		{
			FillDataset(connectionString, spName, dataSet, tableNames, null);
		}

		void IDbHelper.FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames, params object[] parameterValues)
		{
			FillDataset(connectionString, spName, dataSet, tableNames, parameterValues);
		}
		#endregion

		#region Private Methods
		private static PgSqlCommand CreateCommand(PgSqlConnection connection, CommandType commandType, string commandText, PgSqlParameter[] commandParameters)
		{
			PgSqlCommand command = new PgSqlCommand(commandText, connection);
			command.CommandType = commandType;
			// Null means no parameters; the overloads that take none pass null down to here.
			if (commandParameters != null)
				command.Parameters.AddRange(commandParameters);
			return command;
		}

		/// <summary>
		/// Loads each result set into its own table: the name from tableNames when one is given for
		/// it, otherwise "Table", "Table1", "Table2"...
		/// </summary>
		private static void Fill(string connectionString, CommandType commandType, string commandText, DataSet dataSet, string[] tableNames, PgSqlParameter[] commandParameters)
		{
			using (PgSqlConnection connection = new PgSqlConnection(connectionString))
			{
				connection.Open();
				using (PgSqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				using (PgSqlDataReader reader = command.ExecuteReader())
				{
					int index = 0;
					while (!reader.IsClosed)
					{
						// Example: two result sets with tableNames {"A"} go into A, then into
						// Table1, since index 1 is past the end of the array.
						string tableName = tableNames != null && index < tableNames.Length
							? tableNames[index]
							: (index == 0 ? "Table" : "Table" + index);
						// A table already in the dataset is reused, and Load adds the result set's
						// rows to it.
						DataTable table = dataSet.Tables.Contains(tableName) ? dataSet.Tables[tableName] : dataSet.Tables.Add(tableName);
						// DataTable.Load moves the reader on to the next result set, and closes it
						// after the last.
						table.Load(reader);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// A value that is already a parameter is passed as it is; any other value becomes an
		/// unnamed parameter, passed to the function by its position.
		/// </summary>
		private static PgSqlParameter[] ToParameters(object[] parameterValues)
		{
			if (parameterValues == null)
				return null;
			// Example: values {5, null, p}, with p a PgSqlParameter, give an unnamed 5, an unnamed
			// DBNull.Value and p itself.
			return parameterValues.Select(v => v as PgSqlParameter ?? new PgSqlParameter(string.Empty, v ?? DBNull.Value)).ToArray();
		}

		private static PgSqlParameter[] ToPgSqlParameters(IDataParameter[] parameters)
		{
			if (parameters == null)
				return null;
			// A parameter from any other provider throws InvalidCastException here, and a null
			// element stays null.
			return parameters.Select(p => (PgSqlParameter)p).ToArray();
		}
		#endregion
	}
}
