/*
 * Declares a store-neutral contract for running commands against a database given by a connection
 * string. Its operations return an affected-row count, a DataSet or a single scalar value, fill a
 * DataSet the caller passes in, or read the current timestamp. Most operations come in two
 * overload styles. One takes a name, optionally with positional object values. The other takes a
 * CommandType, command text and typed IDataParameter values. Both FillDataset overloads and the
 * parameterless-value forms use the name style only.
 */
using System;
using System.Data;

namespace Meltavex.Common.Data.Helpers
{
	/// <summary>
	/// Implements basic data helper class that is independent of the underlying data store type.
	/// </summary>
	public interface IDbHelper
	{
		#region "ExecuteNonQuery" Methods
		int ExecuteNonQuery(string connectionString, string spName);
		int ExecuteNonQuery(string connectionString, string spName, params Object[] parameterValues);
		int ExecuteNonQuery(string connectionString, System.Data.CommandType commandType, string commandText, params IDataParameter[] commandParameters);
		#endregion

		#region "ExecuteDataSet" Methods
		DataSet ExecuteDataset(string connectionString, string spName);
		DataSet ExecuteDataset(string connectionString, string spName, params Object[] parameterValues);
		DataSet ExecuteDataset(string connectionString, System.Data.CommandType commandType, string commandText);
		DataSet ExecuteDataset(string connectionString, System.Data.CommandType commandType, string commandText, params IDataParameter[] commandParameters);
		#endregion

		#region "ExecuteScalar" Methods
		object ExecuteScalar(string connectionString, string spName);
		object ExecuteScalar(string connectionString, string spName, params Object[] parameterValues);
		object ExecuteScalar(string connectionString, System.Data.CommandType commandType, string commandText);
		object ExecuteScalar(string connectionString, System.Data.CommandType commandType, string commandText, params IDataParameter[] commandParameters);
		#endregion

		#region "FillDataset" Methods
		void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames);
		void FillDataset(string connectionString, string spName, DataSet dataSet, string[] tableNames, params Object[] parameterValues);
		#endregion

		#region "Timestamp" Methods
		DateTime GetCurrentTimestamp(string connectionString);
		#endregion	
	}
}
