// Stand-in for Devart's PgSqlProviderFactory (Devart.Data.PostgreSql): the ADO.NET factory that
// makes the stand-in's connections, commands and parameters.
using System.Data.Common;

namespace Devart.Data.PostgreSql
{
	public sealed class PgSqlProviderFactory : DbProviderFactory
	{
		public static readonly PgSqlProviderFactory Instance = new PgSqlProviderFactory();

		private PgSqlProviderFactory()
		{
		}

		public override DbConnection CreateConnection()
		{
			return new PgSqlConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new PgSqlCommand();
		}

		public override DbParameter CreateParameter()
		{
			return new PgSqlParameter(null, null);
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new PgSqlConnectionStringBuilder();
		}
	}
}
