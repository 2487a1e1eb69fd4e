// Stand-in for Devart's PgSqlException (Devart.Data.PostgreSql). It carries the error of the
// Npgsql provider underneath; ErrorCode is the server's SQLSTATE text (e.g. "23505"), as in Devart.
using System;
using System.Data.Common;
using Npgsql;

namespace Devart.Data.PostgreSql
{
	[Serializable]
	public class PgSqlException : DbException
	{
		private readonly string _errorCode;

		public PgSqlException(NpgsqlException inner)
			: base(inner.Message, inner)
		{
			var postgresException = inner as PostgresException;
			_errorCode = postgresException != null ? postgresException.SqlState : string.Empty;
		}

		public new string ErrorCode
		{
			get { return _errorCode; }
		}
	}
}
