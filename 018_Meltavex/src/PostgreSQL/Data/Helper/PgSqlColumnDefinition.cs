/*
 * Describes one PostgreSQL column and turns it into DDL text. A static table maps type names, with
 * any parenthesized size removed, to Devart PgSqlType values. The constructors fix the column's
 * identity and type, and GetDefaultClause checks and normalizes the default expression for that
 * type. GetAlterTableSql and GetCreateTableSql both embed that clause, so a default that fails the
 * check makes them throw; ValidateDefaultValue runs the same check ahead of time.
 * GetObjectCountSql gives a query that counts matching columns, so a caller can test whether the
 * column exists first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.PostgreSql;
using System.Globalization;

namespace PostgreSQL.Data.Helper
{
	public class PgSqlColumnDefinition
	{
		/// <summary>
		/// Forward map from each PgSqlType to every type name accepted for it. The static
		/// constructor fills it once, and it is only read afterwards.
		/// </summary>
		private static Dictionary<PgSqlType, List<string>> _PgSqlToTypeNameMap = new Dictionary<PgSqlType, List<string>>();
		/// <summary>
		/// Reverse map from a type name to its PgSqlType. It uses the default case-sensitive string
		/// comparer, so 'VARCHAR' does not match 'varchar'.
		/// </summary>
		private static Dictionary<string, PgSqlType> _TypeNameToPgSqlTypeMap = new Dictionary<string, PgSqlType>();
		static PgSqlColumnDefinition()
		{
			// Serial aliases map to the same type as their integer base; their sequence-driven
			// defaults are accepted through the nextval checks in GetDefaultClause.
			_PgSqlToTypeNameMap.Add(PgSqlType.BigInt, new List<string>() {"bigint", "int8", "bigserial", "serial8"});
			_PgSqlToTypeNameMap.Add(PgSqlType.Bit, new List<string>() { "bit" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Boolean, new List<string>() {"bool", "boolean"});
			_PgSqlToTypeNameMap.Add(PgSqlType.Bytea, new List<string>() {"bytea"});
			_PgSqlToTypeNameMap.Add(PgSqlType.Char, new List<string>() { "char", "character" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Date, new List<string>() { "date" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Double, new List<string>() { "double precision", "float8" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Int, new List<string>() {"integer", "int", "int4", "serial"});
			_PgSqlToTypeNameMap.Add(PgSqlType.Interval, new List<string>() {"interval"});
			_PgSqlToTypeNameMap.Add(PgSqlType.Money, new List<string>() { "money" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Numeric, new List<string>() { "numeric", "decimal" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Real, new List<string>() { "real", "float4" });
			_PgSqlToTypeNameMap.Add(PgSqlType.SmallInt, new List<string>() { "smallint", "int2", "smallserial", "serial2" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Text, new List<string>() { "text" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Timestamp, new List<string>() { "timestamp without time zone", "timestamp" });
			_PgSqlToTypeNameMap.Add(PgSqlType.TimestampTZ, new List<string>() { "timestamp with time zone", "timestamptz" });
			_PgSqlToTypeNameMap.Add(PgSqlType.TimeTZ, new List<string>() { "time with time zone", "timetz" });
			_PgSqlToTypeNameMap.Add(PgSqlType.Time, new List<string>() { "time without time zone", "time" });
			_PgSqlToTypeNameMap.Add(PgSqlType.UUID, new List<string>() { "uuid" });
			_PgSqlToTypeNameMap.Add(PgSqlType.VarBit, new List<string>() { "bit varying", "varbit" });
			// citext is read as VarChar, so its defaults follow the quoted-string rule in
			// GetDefaultClause.
			_PgSqlToTypeNameMap.Add(PgSqlType.VarChar, new List<string>() { "citext", "character varying", "varchar" });

			// Initialize the reverse lookup table.
			foreach (PgSqlType pgSqlType in _PgSqlToTypeNameMap.Keys)
			{
				// Each alias must appear in only one list. Dictionary.Add throws on a repeated
				// key, which would fail the static constructor and leave the class unusable.
				foreach (string dbTypeName in _PgSqlToTypeNameMap[pgSqlType])
				{
					_TypeNameToPgSqlTypeMap.Add(dbTypeName, pgSqlType);
				}
			}
		}

		public readonly string Schema;
		public readonly string Table;
		public readonly string Column;
		public readonly bool IsKey;
		public readonly int OrdinalPosition;
		public readonly PgSqlType PgSqlType;
		private string _dbTypeName;
		/// <summary>
		/// IsNullable and DefaultValueExpression stay writable after construction. The DDL methods
		/// read them at call time, so a change made after ValidateDefaultValue is rechecked only
		/// when SQL is generated.
		/// </summary>
		public bool IsNullable;
		public string DefaultValueExpression;

		/// <summary>
		/// Whitespace-only strings are rejected with ArgumentNullException just like null.
		/// ordinalPosition must be 1 or more, matching the 1-based positions the table definition
		/// assigns. pgSqlType is not checked against typeName here.
		/// </summary>
		public PgSqlColumnDefinition(string schema, string table, string column, int ordinalPosition, bool isKey, string typeName, PgSqlType pgSqlType)
		{
			if (string.IsNullOrWhiteSpace(schema)) { throw new ArgumentNullException("schema"); }
			if (string.IsNullOrWhiteSpace(table)) { throw new ArgumentNullException("table"); }
			if (string.IsNullOrWhiteSpace(column)) { throw new ArgumentNullException("column"); }
			if (string.IsNullOrWhiteSpace(typeName)) { throw new ArgumentNullException("typeName"); }
			if (ordinalPosition <= 0) { throw new ArgumentOutOfRangeException("ordinalPosition"); }

			this.Schema = schema;
			this.Table = table;
			this.Column = column;
			this.OrdinalPosition = ordinalPosition;
			this.IsKey = isKey;
			this.DbTypeName = typeName;
			this.PgSqlType = pgSqlType;
		}
		/// <summary>
		/// Copies the table's schema and name plus the option values, then freezes the options
		/// object. After that, setting its IsKey, AllowNulls or DefaultValue throws instead of
		/// silently diverging from this definition.
		/// </summary>
		public PgSqlColumnDefinition(PgSqlTableDefinition table, PgSqlTableDefinition.ColumnOptions options, int ordinalPosition)
			: this(table.Schema, table.Table, options.ColumnName, ordinalPosition, options.IsKey, options.DbTypeName, options.PgSqlType)
		{
			this.IsNullable = options.AllowNulls;
			this.DefaultValueExpression = options.DefaultValue;

			options.MakeReadOnly();
		}

		/// <summary>
		/// Removes each parenthesized modifier, from the first '(' to the first ')', repeating
		/// until no '(' remains, then trims. Example: 'timestamp(3) with time zone' becomes
		/// 'timestamp' + ' with time zone', giving 'timestamp with time zone'; 'numeric(10,2)'
		/// becomes 'numeric'.
		/// </summary>
		private static string GetCleanedTypeName(string dbTypeName)
		{
			string cleanedName = dbTypeName;
			while (cleanedName.Contains('('))
			{
				int indexOfOpenParen = cleanedName.IndexOf('(');
				int indexOfClosingParen = cleanedName.IndexOf(')');
				cleanedName = cleanedName.Substring(0, indexOfOpenParen) + cleanedName.Substring(indexOfClosingParen + 1);
			}

			return cleanedName.Trim();
		}
		/// <summary>
		/// Resolves a declared type such as 'character varying(64)' to VarChar by cleaning it and
		/// looking it up. An unknown name throws NotSupportedException with the cleaned name stored
		/// in Data under 'PostgreSQL Type'.
		/// </summary>
		public static PgSqlType GetPgSqlType(string dbTypeName)
		{
			dbTypeName = GetCleanedTypeName(dbTypeName);

			if (_TypeNameToPgSqlTypeMap.ContainsKey(dbTypeName))
			{
				return _TypeNameToPgSqlTypeMap[dbTypeName];
			}

			NotSupportedException ex = new NotSupportedException("The type specified could not be mapped to a PgSqlType enumeration.");
			ex.Data["PostgreSQL Type"] = dbTypeName;

			throw ex;
		}

		public string DbTypeName
		{
			get { return _dbTypeName; }
			set
			{
				_dbTypeName = value;
			}
		}
		/// <summary>
		/// Builds a query returning how many INFORMATION_SCHEMA columns match this schema, table
		/// and column. The values are inserted as literal text between single quotes, and a result
		/// of 0 means the column does not exist yet.
		/// </summary>
		public string GetObjectCountSql()
		{
			return string.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE table_schema = '{0}' AND table_name = '{1}' AND column_name = '{2}'",
				this.Schema,
				this.Table,
				this.Column);
		}
		/// <summary>
		/// Example: schema app, table item, column qty of type int, not nullable, default '0' gives
		/// 'ALTER TABLE app.item ADD COLUMN qty int NOT NULL DEFAULT 0;'. The leading space is
		/// added only when a default clause exists.
		/// </summary>
		public string GetAlterTableSql()
		{
			string defaultClause = GetDefaultClause();
			if (!string.IsNullOrWhiteSpace(defaultClause))
			{
				defaultClause = " " + defaultClause;
			}
			return string.Format("ALTER TABLE {0}.{1} ADD COLUMN {2} {3} {4}NULL{5};", this.Schema, this.Table, this.Column, this.DbTypeName, (this.IsNullable ? string.Empty : "NOT "), defaultClause);
		}
		/// <summary>
		/// Produces one indented column line ending in a comma, e.g. '  qty int NOT NULL DEFAULT
		/// 0,'. The trailing comma works because the table builder always writes the primary key
		/// constraint after the last column.
		/// </summary>
		internal string GetCreateTableSql()
		{
			string defaultClause = GetDefaultClause();
			if (!string.IsNullOrWhiteSpace(defaultClause))
			{
				defaultClause = " " + defaultClause;
			}
			return string.Format("  {0} {1} {2}NULL{3},", this.Column, this.DbTypeName, (this.IsNullable ? string.Empty : "NOT "), defaultClause);
		}

		/// <summary>
		/// Runs the default-value check only for its exceptions and discards the clause. For a UUID
		/// column it can also rewrite DefaultValueExpression from newid() to uuid_generate_v4().
		/// </summary>
		public void ValidateDefaultValue()
		{
			this.GetDefaultClause();
		}

		/// <summary>
		/// Matched exactly and case-sensitively, so 'TRUE' or 'T' is rejected, and the quoted forms
		/// must keep their quotes.
		/// </summary>
		private static readonly string[] _ValidValuesForBooleans = new string[] {"'t'", "'f'", "true", "false", "'y'", "'n'"};
		private static readonly string _NotSupportedDefaultValueExpressionMessage = "{0} is not a supported default value for a {1}.";
		/// <summary>
		/// With no default, returns the null or whitespace expression unchanged; otherwise returns
		/// 'DEFAULT ' plus the resolved expression. Each type branch either accepts the text by
		/// setting hasBeenCoerced or leaves it false, which ends in NotSupportedException. Parse
		/// failures instead surface as FormatException or OverflowException from the Parse call.
		/// </summary>
		private string GetDefaultClause()
		{
			if (string.IsNullOrWhiteSpace(this.DefaultValueExpression)) { return this.DefaultValueExpression; }

			string resolvedExpression = null;
			bool hasBeenCoerced = false;
			switch (this.PgSqlType)
			{
				case PgSqlType.BigInt:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						if (this.DefaultValueExpression.StartsWith("nextval", StringComparison.InvariantCultureIgnoreCase))
						{
							resolvedExpression = this.DefaultValueExpression;
							hasBeenCoerced = true;
						}
						else
						{
							// The parsed value serves only as a check, and the original text is
							// emitted. For example, '42' stays '42', while '4x' throws
							// FormatException.
							long coercedValue = long.Parse(this.DefaultValueExpression);
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
					}
					break;
				case PgSqlType.Bit:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						int coercedValue = int.Parse(this.DefaultValueExpression);
						// Only 0 or 1 is accepted. A value of '2' parses but leaves hasBeenCoerced
						// false, so it ends in NotSupportedException.
						if (coercedValue == 0 || coercedValue == 1)
						{
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
					}
					break;
				case PgSqlType.Boolean:
					{
						if (_ValidValuesForBooleans.Contains(this.DefaultValueExpression))
						{
							resolvedExpression = this.DefaultValueExpression;
							hasBeenCoerced = true;
						}
					}
					break;
				// All three types are checked with double parsing, including Money and Numeric,
				// and the text is emitted unchanged.
				case PgSqlType.Double:
				case PgSqlType.Money:
				case PgSqlType.Numeric:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						double coercedValue = double.Parse(this.DefaultValueExpression);
						hasBeenCoerced = true;
						resolvedExpression = this.DefaultValueExpression;
					}
					break;
				case PgSqlType.Int:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						if (this.DefaultValueExpression.StartsWith("nextval", StringComparison.InvariantCultureIgnoreCase))
						{
							resolvedExpression = this.DefaultValueExpression;
							hasBeenCoerced = true;
						}
						else
						{
							int coercedValue = int.Parse(this.DefaultValueExpression);
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
					}
					break;
				case PgSqlType.Real:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						float coercedValue = float.Parse(this.DefaultValueExpression);
						hasBeenCoerced = true;
						resolvedExpression = this.DefaultValueExpression;
					}
					break;
				case PgSqlType.SmallInt:
					{
						// POSTGRESQL REQUIRES DATA TYPES AS VALUE EXPRESSIONS. COERCING ALL NUMERICS TO THE EXPECTED TYPE IS RELATIVELY SAFE.
						string toParse = this.DefaultValueExpression;
						NumberStyles style = NumberStyles.Integer;
						// Only a lowercase '0x' prefix switches to hex. Unlike the other numeric
						// branches, the parsed value is written back, so '0x1F' is emitted as 31.
						if (this.DefaultValueExpression.StartsWith("0x"))
						{
							style = NumberStyles.HexNumber;
							toParse = this.DefaultValueExpression.Substring(2);
						}
						short coercedValue = short.Parse(toParse, style);
						hasBeenCoerced = true;
						resolvedExpression = coercedValue.ToString();
					}
					break;
				case PgSqlType.Char:
				case PgSqlType.VarChar:
				case PgSqlType.Text:
					{
						// THIS IS A POORS SAP, YES, BUT WE SHOULD ASSUME THAT A DEVELOPER KNOWS WHAT HE IS DOING WITH STRINGS.
						if (this.DefaultValueExpression.StartsWith("'") && this.DefaultValueExpression.EndsWith("'"))
						{
							// The default must already carry its single quotes; the text between
							// them is passed through unchecked.
							resolvedExpression = this.DefaultValueExpression;
							hasBeenCoerced = true;
						}
					}
					break;
				case PgSqlType.Time:
				case PgSqlType.Timestamp:
				case PgSqlType.TimestampTZ:
				case PgSqlType.TimeTZ:
					{
						// 'now' and 'now()' match case-insensitively and both become now().
						// 'utcnow' becomes the UTC timezone() call. Text starting with 'timezone'
						// (case-sensitive) passes as written.
						if (this.DefaultValueExpression.Equals("now", StringComparison.InvariantCultureIgnoreCase) || this.DefaultValueExpression.Equals("now()", StringComparison.InvariantCultureIgnoreCase))
						{
							resolvedExpression = "now()";
							hasBeenCoerced = true;
						}
						else if (this.DefaultValueExpression.Equals("utcnow", StringComparison.InvariantCultureIgnoreCase))
						{
							hasBeenCoerced = true;
							resolvedExpression = "timezone('UTC'::text, now())";
						}
						else if (this.DefaultValueExpression.StartsWith("timezone"))
						{
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
						else
						{
							// Any other value is treated as a quoted literal. The first and last
							// characters are dropped without checking that they are quotes, the
							// rest must parse as a DateTime, and the original quoted text is
							// emitted.
							string withoutQuotes = this.DefaultValueExpression.Substring(1, this.DefaultValueExpression.Length - 2);
							DateTime time = DateTime.Parse(withoutQuotes);
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
					}
					break;
				case PgSqlType.UUID:
					{
						// newid() is rewritten on the field itself, not just in the result. The
						// change persists, so later calls see uuid_generate_v4().
						if (this.DefaultValueExpression.Equals("newid()", StringComparison.InvariantCultureIgnoreCase))
						{
							this.DefaultValueExpression = "uuid_generate_v4()";
						}
						if (this.DefaultValueExpression.StartsWith("uuid_generate_v"))
						{
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
						else
						{
							// Other values must be a quoted GUID. The outer characters are
							// dropped, the rest must pass Guid.Parse, and the quoted text is
							// emitted.
							Guid guid = Guid.Parse(this.DefaultValueExpression.Substring(1, this.DefaultValueExpression.Length - 2));
							hasBeenCoerced = true;
							resolvedExpression = this.DefaultValueExpression;
						}
					}
					break;
				// Types without a branch, such as Bytea, Date, Interval and VarBit, accept any
				// expression unchanged.
				default:
					// THE REST OF THE TYPES TAKE THE NULL VALUE AS PROVIDED AND DON'T CHANGE IT. STUB DATA SHOULD FOLLOW DOCUMENTED POSTGRESQL FUNCTIONS FOR PROPER TYPE CONVERSION AND ENCODING.
					resolvedExpression = this.DefaultValueExpression;
					hasBeenCoerced = true;
					break;
			}

			// hasBeenCoerced is still false here only after the Bit, Boolean and string-type
			// branches reject a value without throwing. The message names the expression and the
			// PgSqlType.
			if (!hasBeenCoerced)
			{
				throw new NotSupportedException(string.Format(_NotSupportedDefaultValueExpressionMessage, this.DefaultValueExpression, this.PgSqlType.ToString()));
			}

			return "DEFAULT " + resolvedExpression;
		}
	}
}
