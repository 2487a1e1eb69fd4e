// Stand-in for Devart's PostgreSQL provider (Devart.Data.PostgreSql), which no registry serves.
// The stand-in hands the work on to the served Npgsql provider; this enum names the PostgreSQL
// types the code uses and maps each to Npgsql's own type code.
using NpgsqlTypes;

namespace Devart.Data.PostgreSql
{
	public enum PgSqlType
	{
		BigInt,
		Bit,
		Boolean,
		Bytea,
		Char,
		Date,
		Double,
		Int,
		Interval,
		Money,
		Numeric,
		Real,
		SmallInt,
		Text,
		Time,
		TimeTZ,
		Timestamp,
		TimestampTZ,
		UUID,
		UniqueIdentifier,
		VarBit,
		VarChar
	}

	internal static class PgSqlTypeMap
	{
		internal static NpgsqlDbType ToNpgsqlDbType(PgSqlType type)
		{
			switch (type)
			{
				case PgSqlType.BigInt: return NpgsqlDbType.Bigint;
				case PgSqlType.Bit: return NpgsqlDbType.Bit;
				case PgSqlType.Boolean: return NpgsqlDbType.Boolean;
				case PgSqlType.Bytea: return NpgsqlDbType.Bytea;
				case PgSqlType.Char: return NpgsqlDbType.Char;
				case PgSqlType.Date: return NpgsqlDbType.Date;
				case PgSqlType.Double: return NpgsqlDbType.Double;
				case PgSqlType.Int: return NpgsqlDbType.Integer;
				case PgSqlType.Interval: return NpgsqlDbType.Interval;
				case PgSqlType.Money: return NpgsqlDbType.Money;
				case PgSqlType.Numeric: return NpgsqlDbType.Numeric;
				case PgSqlType.Real: return NpgsqlDbType.Real;
				case PgSqlType.SmallInt: return NpgsqlDbType.Smallint;
				case PgSqlType.Text: return NpgsqlDbType.Text;
				case PgSqlType.Time: return NpgsqlDbType.Time;
				case PgSqlType.TimeTZ: return NpgsqlDbType.TimeTz;
				case PgSqlType.Timestamp: return NpgsqlDbType.Timestamp;
				case PgSqlType.TimestampTZ: return NpgsqlDbType.TimestampTz;
				case PgSqlType.UUID: return NpgsqlDbType.Uuid;
				case PgSqlType.UniqueIdentifier: return NpgsqlDbType.Uuid;
				case PgSqlType.VarBit: return NpgsqlDbType.Varbit;
				default: return NpgsqlDbType.Varchar;
			}
		}
	}
}
