// Stand-in for Devart's PgSqlConnection (Devart.Data.PostgreSql). It takes a Devart connection
// string, turns it into an Npgsql one and opens an Npgsql connection underneath.
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Devart.Data.PostgreSql
{
	public class PgSqlConnection : DbConnection
	{
		private readonly NpgsqlConnection _connection = new NpgsqlConnection();
		private string _connectionString;

		public PgSqlConnection()
		{
		}

		public PgSqlConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal NpgsqlConnection NpgsqlConnection
		{
			get { return _connection; }
		}

		public override string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				_connectionString = value;
				_connection.ConnectionString = ToNpgsqlConnectionString(value);
			}
		}

		public override string Database
		{
			get { return _connection.Database; }
		}

		public override string DataSource
		{
			get { return _connection.DataSource; }
		}

		public override string ServerVersion
		{
			get { return _connection.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return _connection.State; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			_connection.ChangeDatabase(databaseName);
		}

		public override void Open()
		{
			try
			{
				_connection.Open();
			}
			catch (NpgsqlException ex)
			{
				throw new PgSqlException(ex);
			}
		}

		public override void Close()
		{
			_connection.Close();
		}

		public new PgSqlCommand CreateCommand()
		{
			return new PgSqlCommand(null, this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		/// <summary>
		/// Returns Npgsql's own transaction in this stub, where Devart returns a PgSqlTransaction,
		/// so the isolation level and commit go straight to Npgsql.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return _connection.BeginTransaction(isolationLevel);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_connection.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Keeps the keys Npgsql shares with Devart and drops Devart's own (Unicode, Transaction
		/// Scope Local): Npgsql always talks UTF-8 and enlists in an ambient transaction itself.
		/// </summary>
		internal static string ToNpgsqlConnectionString(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
				return connectionString;

			var devart = new PgSqlConnectionStringBuilder(connectionString);
			var npgsql = new NpgsqlConnectionStringBuilder();
			npgsql.Host = devart.Host;
			npgsql.Port = devart.Port;
			npgsql.Database = devart.Database;
			npgsql.Username = devart.UserId;
			npgsql.Password = devart.Password;

			var integratedSecurity = devart.GetText("Integrated Security");
			if (!string.IsNullOrEmpty(integratedSecurity))
				npgsql.IntegratedSecurity = bool.Parse(integratedSecurity);

			var timeout = devart.GetText("Connection Timeout", "Connect Timeout");
			if (!string.IsNullOrEmpty(timeout))
				npgsql.Timeout = int.Parse(timeout);

			var pooling = devart.GetText("Pooling");
			if (!string.IsNullOrEmpty(pooling))
				npgsql.Pooling = bool.Parse(pooling);

			return npgsql.ConnectionString;
		}
	}
}
