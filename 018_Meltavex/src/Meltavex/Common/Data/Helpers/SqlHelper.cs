/*
 * Wraps ADO.NET calls to SQL Server in static methods that each open a connection, build one
 * command, run it and dispose both before returning. Every public method goes through one of two
 * builders. CreateCommand attaches caller-made SqlParameter objects to a text or procedure
 * command, while CreateProcedureCommand asks the server for a procedure's parameter list and fills
 * it from plain values. Results come back as a row count, a single value or a DataSet filled by
 * SqlDataAdapter, and FillDataset can also name the tables it fills.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Meltavex.Common.Data.Helpers
{
	/// <summary>
	/// Runs commands against SQL Server, each on a connection of its own. Values passed with a
	/// stored procedure name are matched in order to the procedure's parameters as the server
	/// describes them.
	/// </summary>
	public static class SqlHelper
	{
		#region "ExecuteNonQuery" Methods
		/// <summary>
		/// Returns the affected-row count that SqlCommand.ExecuteNonQuery reports, which is -1 when
		/// the procedure reports no row counts.
		/// </summary>
		public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				// The connection must be open before CreateProcedureCommand runs, because
				// SqlCommandBuilder.DeriveParameters queries the server through it.
				connection.Open();
				using (SqlCommand command = CreateProcedureCommand(connection, spName, parameterValues))
				{
					return command.ExecuteNonQuery();
				}
			}
		}

		public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				{
					return command.ExecuteNonQuery();
				}
			}
		}
		#endregion

		#region "ExecuteDataSet" Methods
		/// <summary>
		/// Delegates to FillDataset with no table names, so the result sets land in tables named
		/// Table, Table1 and so on.
		/// </summary>
		public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
		{
			DataSet dataSet = new DataSet();
			FillDataset(connectionString, spName, dataSet, null, parameterValues);
			return dataSet;
		}

		public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				using (SqlDataAdapter adapter = new SqlDataAdapter(command))
				{
					DataSet dataSet = new DataSet();
					// The connection is already open, so Fill leaves it open and the using block
					// closes it; Fill adds one table per result set.
					adapter.Fill(dataSet);
					return dataSet;
				}
			}
		}
		#endregion

		#region "ExecuteScalar" Methods
		/// <summary>
		/// Gives the first column of the first row, null when there are no rows, and DBNull.Value
		/// when that cell is SQL NULL.
		/// </summary>
		public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand command = CreateProcedureCommand(connection, spName, parameterValues))
				{
					return command.ExecuteScalar();
				}
			}
		}

		public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand command = CreateCommand(connection, commandType, commandText, commandParameters))
				{
					return command.ExecuteScalar();
				}
			}
		}
		#endregion

		#region "FillDataset" Methods
		/// <summary>
		/// The result sets are loaded into the tables named by tableNames, in order; without names
		/// they are "Table", "Table1"...
		/// </summary>
		public static void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames, params object[] parameterValues)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				using (SqlCommand command = CreateProcedureCommand(connection, spName, parameterValues))
				using (SqlDataAdapter adapter = new SqlDataAdapter(command))
				{
					// With tableNames null no mappings are added; result sets past the end of the
					// array keep the default names.
					if (tableNames != null)
					{
						for (int index = 0; index < tableNames.Length; index++)
						{
							// Example: tableNames {"Patients", "Studies"} maps result set 0
							// (Table) to Patients and result set 1 (Table1) to Studies.
							adapter.TableMappings.Add(index == 0 ? "Table" : "Table" + index, tableNames[index]);
						}
					}
					// If dataSet already holds a table with the mapped name, Fill loads the rows
					// into that table rather than creating a new one.
					adapter.Fill(dataSet);
				}
			}
		}
		#endregion

		#region Private Methods
		private static SqlCommand CreateCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
		{
			SqlCommand command = new SqlCommand(commandText, connection);
			command.CommandType = commandType;
			if (commandParameters != null)
				command.Parameters.AddRange(commandParameters);
			return command;
		}

		private static SqlCommand CreateProcedureCommand(SqlConnection connection, string spName, object[] parameterValues)
		{
			SqlCommand command = new SqlCommand(spName, connection);
			command.CommandType = CommandType.StoredProcedure;
			// With no values the parameter list is not fetched, which saves a round trip, and the
			// procedure is called without arguments.
			if (parameterValues == null || parameterValues.Length == 0)
				return command;

			// The server lists the procedure's parameters; the values fill the input ones in order.
			SqlCommandBuilder.DeriveParameters(command);
			int valueIndex = 0;
			foreach (SqlParameter parameter in command.Parameters)
			{
				// DeriveParameters also lists the procedure's return value; it takes no input and
				// is skipped so that the values line up with the declared parameters.
				if (parameter.Direction == ParameterDirection.ReturnValue)
					continue;
				// Fewer values than parameters leave the rest unset, and surplus values are never
				// read because the loop ends with the parameter list.
				if (valueIndex == parameterValues.Length)
					break;
				// Output parameters take a value too, in their declared position. A null becomes
				// DBNull.Value so SQL NULL is sent: values ("x", null) for @a, @b give @a = 'x'
				// and @b = NULL.
				parameter.Value = parameterValues[valueIndex++] ?? DBNull.Value;
			}
			return command;
		}
		#endregion
	}
}
