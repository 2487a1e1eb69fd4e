// Stand-in for Devart's LinqConnect DataContext (Devart.Data.Linq). It works through the
// PgSqlConnection stand-in (and so Npgsql): its tables come from the XML mapping, and
// SubmitChanges writes each table's new and changed rows in one transaction.
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Linq.Mapping;
using Devart.Data.PostgreSql;

namespace Devart.Data.Linq
{
	public class DataContext : IDisposable
	{
		private readonly IDbConnection _connection;
		private readonly bool _ownsConnection;
		private readonly MappingSource _mapping;
		private readonly Dictionary<Type, ITable> _tables = new Dictionary<Type, ITable>();
		private IDbTransaction _transaction;

		public DataContext(string connectionString, MappingSource mapping)
			: this(new PgSqlConnection(connectionString), mapping)
		{
			_ownsConnection = true;
		}

		public DataContext(IDbConnection connection, MappingSource mapping)
		{
			_connection = connection;
			_mapping = mapping;
			ObjectTrackingEnabled = true;
		}

		public bool ObjectTrackingEnabled { get; set; }

		public IDbConnection Connection
		{
			get { return _connection; }
		}

		public Table<TEntity> GetTable<TEntity>() where TEntity : class
		{
			ITable table;
			if (!_tables.TryGetValue(typeof(TEntity), out table))
				_tables[typeof(TEntity)] = table = new Table<TEntity>(this, MetaTable.For(typeof(TEntity), _mapping));
			return (Table<TEntity>)table;
		}

		public void SubmitChanges()
		{
			Open();
			// Inside an ambient transaction (TransactionScope) the connection is enlisted in it, so
			// the changes commit with the scope.
			if (System.Transactions.Transaction.Current != null)
			{
				foreach (var table in _tables.Values)
					table.SubmitChanges();
				return;
			}
			_transaction = _connection.BeginTransaction();
			try
			{
				foreach (var table in _tables.Values)
					table.SubmitChanges();
				_transaction.Commit();
			}
			catch
			{
				_transaction.Rollback();
				throw;
			}
			finally
			{
				_transaction.Dispose();
				_transaction = null;
			}
		}

		internal IDbCommand CreateCommand(string text)
		{
			Open();
			var command = _connection.CreateCommand();
			command.CommandText = text;
			command.Transaction = _transaction;
			return command;
		}

		internal static void AddParameter(IDbCommand command, string name, object value)
		{
			var parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
		}

		private void Open()
		{
			if (_connection.State != ConnectionState.Open)
				_connection.Open();
		}

		public void Dispose()
		{
			if (_ownsConnection)
				_connection.Dispose();
		}
	}
}
