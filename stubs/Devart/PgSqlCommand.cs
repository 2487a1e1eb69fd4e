// Stand-in for Devart's PgSqlCommand (Devart.Data.PostgreSql). Each run hands the command to a
// fresh Npgsql command. As in Devart, a StoredProcedure command names a PostgreSQL function: it is
// called with its input parameters by name, and its result is put into the ReturnValue parameter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace Devart.Data.PostgreSql
{
	public class PgSqlCommand : DbCommand
	{
		// Holds the parameters only; it is never run itself.
		private readonly NpgsqlCommand _parameterHolder = new NpgsqlCommand();
		private PgSqlConnection _connection;
		private DbTransaction _transaction;

		public PgSqlCommand()
		{
			CommandTimeout = 30;
			CommandType = CommandType.Text;
			UpdatedRowSource = UpdateRowSource.None;
		}

		public PgSqlCommand(string commandText, PgSqlConnection connection)
			: this()
		{
			CommandText = commandText;
			_connection = connection;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new PgSqlConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return _connection; }
			set { _connection = (PgSqlConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return _parameterHolder.Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return _transaction; }
			set { _transaction = value; }
		}

		/// <summary>
		/// Does nothing in this stub, so a running command is never stopped, unlike Devart's
		/// PgSqlCommand, which attempts to cancel the command being executed.
		/// </summary>
		public override void Cancel()
		{
		}

		/// <summary>
		/// Does nothing in this stub, so no prepared statement is made on the server, unlike
		/// Devart, which prepares the command there.
		/// </summary>
		public override void Prepare()
		{
		}

		/// <summary>
		/// Gives a plain NpgsqlParameter in this stub, where Devart gives a PgSqlParameter, so a
		/// parameter made here has no PgSqlType and is never treated as untyped text.
		/// </summary>
		protected override DbParameter CreateDbParameter()
		{
			return new NpgsqlParameter();
		}

		public override int ExecuteNonQuery()
		{
			var command = CreateNpgsqlCommand();
			try
			{
				if (ReturnValueParameter == null)
				{
					int affected = command.ExecuteNonQuery();
					if (CommandText.IndexOf("CREATE EXTENSION", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						// New types (e.g. citext): this connection and the pooled ones must learn them.
						command.Connection.ReloadTypes();
						NpgsqlConnection.ClearPool(command.Connection);
					}
					return affected;
				}

				using (var reader = new PgSqlDataReader(command.ExecuteReader()))
				{
					ReturnValueParameter.Value = reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
					return reader.RecordsAffected;
				}
			}
			catch (NpgsqlException ex)
			{
				throw new PgSqlException(ex);
			}
		}

		public override object ExecuteScalar()
		{
			using (var reader = ExecuteReader())
			{
				var value = reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
				if (ReturnValueParameter != null)
					ReturnValueParameter.Value = value;
				return value;
			}
		}

		public new PgSqlDataReader ExecuteReader()
		{
			return (PgSqlDataReader)ExecuteDbDataReader(CommandBehavior.Default);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			var command = CreateNpgsqlCommand();
			try
			{
				return new PgSqlDataReader(command.ExecuteReader(behavior));
			}
			catch (NpgsqlException ex)
			{
				throw new PgSqlException(ex);
			}
		}

		private NpgsqlParameter ReturnValueParameter
		{
			get { return _parameterHolder.Parameters.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue); }
		}

		private NpgsqlCommand CreateNpgsqlCommand()
		{
			var command = new NpgsqlCommand();
			command.Connection = _connection.NpgsqlConnection;
			command.CommandTimeout = CommandTimeout;
			command.Transaction = _transaction as NpgsqlTransaction;

			var arguments = new List<string>();
			foreach (NpgsqlParameter parameter in _parameterHolder.Parameters)
			{
				if (parameter.Direction != ParameterDirection.Input && parameter.Direction != ParameterDirection.InputOutput)
					continue;

				var copy = parameter.Clone();
				var pgSqlParameter = parameter as PgSqlParameter;
				if (pgSqlParameter != null && pgSqlParameter.IsUntypedText)
					copy.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
				var name = copy.ParameterName.TrimStart(':', '@');
				if (string.IsNullOrEmpty(name))
				{
					// An unnamed value is passed by its position.
					copy.ParameterName = "p" + arguments.Count;
					arguments.Add("@" + copy.ParameterName);
				}
				else
				{
					copy.ParameterName = name;
					arguments.Add(name + " => @" + name);
				}
				command.Parameters.Add(copy);
			}

			command.CommandText = CommandType == CommandType.StoredProcedure
				? string.Format("SELECT * FROM {0}({1})", CommandText, string.Join(", ", arguments))
				: CommandText;
			return command;
		}
	}
}
