/*
 * Collects column definitions for one PostgreSQL table and renders them as a CREATE TABLE
 * statement, existence-check queries, or C# text that rebuilds the same definition. AddColumn and
 * AddKeyColumn resolve the type, assign the next 1-based ordinal position, validate the default
 * value before appending, and return the new column. ColumnOptions lets a caller set key, null and
 * default settings before adding a column; once a column is built from the options, those settings
 * are frozen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.PostgreSql;

namespace PostgreSQL.Data.Helper
{
	public class PgSqlTableDefinition
	{
		public readonly string Schema;
		public readonly string Table;

		private IList<PgSqlColumnDefinition> _columns = new List<PgSqlColumnDefinition>();
		/// <summary>
		/// Each read wraps the live list in a new ReadOnlyCollection. Callers cannot add through
		/// it, but they do see columns added later.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<PgSqlColumnDefinition> Columns
		{
			get { return new System.Collections.ObjectModel.ReadOnlyCollection<PgSqlColumnDefinition>(_columns); }
		}

		public PgSqlTableDefinition(string schema, string table)
		{
			if (string.IsNullOrWhiteSpace(schema)) { throw new ArgumentNullException("schema"); }
			if (string.IsNullOrWhiteSpace(table)) { throw new ArgumentNullException("table"); }

			this.Schema = schema;
			this.Table = table;
		}

		/// <summary>
		/// Stays null until EnableFrequentReIndexing or DisableFrequentReIndexing is called, so a
		/// reader can tell "not chosen" apart from false.
		/// </summary>
		public bool? RequiresFrequentReindexing { get; private set; }
		public void EnableFrequentReIndexing()
		{
			this.RequiresFrequentReindexing = true;
		}
		public void DisableFrequentReIndexing()
		{
			this.RequiresFrequentReindexing = false;
		}

		/// <summary>
		/// Key columns added this way are not nullable and have no default.
		/// </summary>
		public PgSqlColumnDefinition AddKeyColumn(string name, string dbType)
		{
			return this.AddColumn(name, dbType, true, null, false);
		}
		public PgSqlColumnDefinition AddKeyColumn(ColumnOptions columnOptions)
		{
			// Throws NotSupportedException if these options were already used to build a column,
			// since that froze them.
			columnOptions.IsKey = true;
			return this.AddColumn(columnOptions);
		}
		public PgSqlColumnDefinition AddColumn(string name, string dbType, bool allowNull)
		{
			return this.AddColumn(name, dbType, false, null, allowNull);
		}
		/// <summary>
		/// The type name is resolved first, so an unknown type throws and nothing is added. A bad
		/// default throws from ValidateDefaultValue before the append, leaving the list unchanged.
		/// Ordinals follow add order, so the third column added gets 3.
		/// </summary>
		public PgSqlColumnDefinition AddColumn(string name, string dbType, bool isKey, string defaultValue, bool allowNull)
		{
			PgSqlColumnDefinition definition = new PgSqlColumnDefinition(Schema, Table, name, this.Columns.Count + 1, isKey, dbType, PgSqlColumnDefinition.GetPgSqlType(dbType));
			definition.IsNullable = allowNull;
			definition.DefaultValueExpression = defaultValue;
			definition.ValidateDefaultValue();
			_columns.Add(definition);

			return definition;
		}
		public PgSqlColumnDefinition AddColumn(ColumnOptions columnOptions)
		{
			// Names are compared exactly and case-sensitively.
			if (_columns.Count(c => c.Column == columnOptions.ColumnName) > 0)
			{
				throw new NotSupportedException("Multiple columns with the same name are not allowed");
			}
			// The definition constructor freezes columnOptions before validation runs. Options
			// whose default fails validation therefore stay read-only and cannot be corrected and
			// resubmitted.
			PgSqlColumnDefinition definition = new PgSqlColumnDefinition(this, columnOptions, this.Columns.Count + 1);
			definition.ValidateDefaultValue();
			_columns.Add(definition);

			return definition;
		}

		public string GetObjectCountSql()
		{
			return string.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE table_schema = '{0}' AND table_name = '{1}'",
				this.Schema,
				this.Table);
		}
		public string GetColumnCountSQL(string columnName)
		{
			return string.Format("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE table_schema = '{0}' AND table_name = '{1}' AND column_name = '{2}'",
				this.Schema,
				this.Table,
				columnName);
		}
		/// <summary>
		/// Example with schema app, table item, key column id bigint and nullable column name text.
		/// The output is 'CREATE TABLE app.item ', then '(', '  id bigint NOT NULL,', '  name text
		/// NULL,', and finally '  CONSTRAINT pk_app_item PRIMARY KEY (id))'. The constraint always
		/// follows the columns, which keeps each trailing comma valid.
		/// </summary>
		public string GetCreateTableSql()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.AppendLine(string.Format("CREATE TABLE {0}.{1} ", this.Schema, this.Table));
			builder.AppendLine("(");

			foreach (var table in this.Columns.OrderBy(c => c.OrdinalPosition))
			{
				builder.AppendLine(table.GetCreateTableSql());
			}

			// Key columns are listed in ordinal order, so a composite key follows the order in
			// which its columns were added.
			var keyColumns = from c in this.Columns.Where(c => c.IsKey).OrderBy(c => c.OrdinalPosition) select c;
			List<string> keyColumnNames = new List<string>();
			foreach (PgSqlColumnDefinition def in keyColumns)
			{
				keyColumnNames.Add(def.Column);
			}

			builder.AppendFormat("  CONSTRAINT pk_{0}_{1} PRIMARY KEY ({2})", this.Schema, this.Table, string.Join(", ", keyColumnNames));
			builder.AppendLine(")");

			return builder.ToString();
		}

		/// <summary>
		/// Emits one five-argument AddColumn call per column in ordinal order. Booleans are
		/// lowercased to C# literals, and a missing default becomes null. The text expects a
		/// variable named table and a SchemaName in scope wherever it is pasted.
		/// </summary>
		public string GetCSharpCode()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.AppendLine(string.Format("table = new PgSqlTableDefinition(SchemaName, \"{0}\");", this.Table));
			foreach (var table in this.Columns.OrderBy(c => c.OrdinalPosition))
			{
				string defaultValueLiteral = "null";
				if (!string.IsNullOrWhiteSpace(table.DefaultValueExpression))
				{
					defaultValueLiteral = "\"" + table.DefaultValueExpression + "\"";
				}

				builder.AppendLine(string.Format("table.AddColumn(\"{0}\", \"{1}\", {2}, {3}, {4});",
					table.Column,
					table.DbTypeName,
					table.IsKey.ToString().ToLowerInvariant(),
					defaultValueLiteral,
					table.IsNullable.ToString().ToLowerInvariant()));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Holds a column's settings before it is added. Type and name are fixed at construction,
		/// while IsKey, AllowNulls and DefaultValue can change only until MakeReadOnly runs.
		/// </summary>
		public class ColumnOptions
		{
			public readonly PgSqlType PgSqlType;
			public readonly string DbTypeName;
			public readonly string ColumnName;

			public ColumnOptions(string columnName, string dbType, PgSqlType pgSqlType)
			{
				this.ColumnName = columnName;
				this.DbTypeName = dbType;
				this.PgSqlType = pgSqlType;
			}
			/// <summary>
			/// Resolves the PgSqlType from the type name immediately, so an unsupported name throws
			/// here rather than when the column is added.
			/// </summary>
			public ColumnOptions(string columnName, string dbType)
				: this(columnName, dbType, PgSqlColumnDefinition.GetPgSqlType(dbType))
			{
			}

			private bool _isKey;
			private bool _allowNulls;
			private string _defaultValue;

			private bool _editable = true;
			/// <summary>
			/// Guards all three setters, although its message mentions only the default value.
			/// </summary>
			public void ValidateIsEditable()
			{
				if (!_editable)
				{
					throw new NotSupportedException("The default value is no longer an editable property.");
				}
			}
			public bool IsKey { get { return _isKey; } set { ValidateIsEditable(); _isKey = value; } }
			public bool AllowNulls { get { return _allowNulls; } set { ValidateIsEditable(); _allowNulls = value; } }
			public string DefaultValue { get { return _defaultValue; } set { ValidateIsEditable(); _defaultValue = value; } }

			internal void MakeReadOnly()
			{
				_editable = false;
			}
		}
	}
}
