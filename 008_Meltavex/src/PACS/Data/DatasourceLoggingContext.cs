/*
 * Pairs a data source with an optional context for logging; both are fixed at construction.
 */
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.PACS.Data
{
    public class DatasourceLoggingContext
    {
        /// <summary>
        /// If no context is passed, Context stays null.
        /// </summary>
        public DatasourceLoggingContext(DataSource ds, Context context = null)
        {
            Datasource = ds;
            Context = context;
        }

        public DataSource Datasource { get; private set; }
        public Context Context { get; private set; }
    }
}
