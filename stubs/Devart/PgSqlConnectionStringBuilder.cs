// Stand-in for Devart's PgSqlConnectionStringBuilder (Devart.Data.PostgreSql): reads and writes
// connection strings in Devart's form (Host, Port, Database, User Id, ...).
using System;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.PostgreSql
{
	/// <summary>
	/// Only these five keys are typed properties here, while Devart's builder also types its other
	/// keys, such as Pooling; in this stub those keys are reached only through the indexer.
	/// </summary>
	public class PgSqlConnectionStringBuilder : DbConnectionStringBuilder
	{
		private const int DefaultPort = 5432;

		public PgSqlConnectionStringBuilder()
		{
		}

		public PgSqlConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string Host
		{
			get { return GetText("Host", "Server"); }
			set { SetText("Host", value, "Server"); }
		}

		public int Port
		{
			get
			{
				var text = GetText("Port");
				return string.IsNullOrEmpty(text) ? DefaultPort : int.Parse(text, CultureInfo.InvariantCulture);
			}
			set { SetText("Port", value.ToString(CultureInfo.InvariantCulture)); }
		}

		public string Database
		{
			get { return GetText("Database", "Initial Catalog"); }
			set { SetText("Database", value, "Initial Catalog"); }
		}

		public string UserId
		{
			get { return GetText("User Id", "UserId", "User", "Username"); }
			set { SetText("User Id", value, "UserId", "User", "Username"); }
		}

		public string Password
		{
			get { return GetText("Password", "Pwd"); }
			set { SetText("Password", value, "Pwd"); }
		}

		internal string GetText(params string[] keys)
		{
			foreach (var key in keys)
			{
				object value;
				if (TryGetValue(key, out value) && value != null)
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return null;
		}

		private void SetText(string key, string value, params string[] aliases)
		{
			foreach (var alias in aliases)
				Remove(alias);
			this[key] = value;
		}
	}
}
