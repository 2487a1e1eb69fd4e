// Stand-in for Devart's PgSqlParameter (Devart.Data.PostgreSql): an Npgsql parameter that also
// takes Devart's PgSqlType. Names are given without the ':' prefix, as in Devart.
using Npgsql;

namespace Devart.Data.PostgreSql
{
	public class PgSqlParameter : NpgsqlParameter
	{
		private PgSqlType _pgSqlType;
		private bool _typeGiven;

		public PgSqlParameter(string parameterName, object value)
			: base(parameterName, value)
		{
		}

		public PgSqlParameter(string parameterName, PgSqlType type)
			: base(parameterName, PgSqlTypeMap.ToNpgsqlDbType(type))
		{
			_pgSqlType = type;
			_typeGiven = true;
		}

		public PgSqlType PgSqlType
		{
			get { return _pgSqlType; }
			set
			{
				_pgSqlType = value;
				_typeGiven = true;
				NpgsqlDbType = PgSqlTypeMap.ToNpgsqlDbType(value);
			}
		}

		/// <summary>
		/// A text value without a given type goes to the server untyped, as Devart sends it, so the
		/// server takes the type the function or column asks for (e.g. citext).
		/// </summary>
		internal bool IsUntypedText
		{
			get { return !_typeGiven && Value is string; }
		}
	}
}
