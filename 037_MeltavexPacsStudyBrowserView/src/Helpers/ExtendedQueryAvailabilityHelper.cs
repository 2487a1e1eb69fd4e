/*
 * Keeps a static, process-wide table of which data sources allow extended queries. The table is
 * filled from incoming mediator messages once RegisterForMessages has been called, and it is read
 * through DataSourceAllowsExtendedQueries.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataSource;


namespace Meltavex.Pacs.StudyBrowserView.Helpers
{
    public static class ExtendedQueryAvailabilityHelper
    {
        #region Member Data

        /// <summary>
        /// Keyed by data source name. The latest message for a source overwrites any earlier value.
        /// </summary>
        private static readonly Dictionary<string, bool> _ExtendedQuerySources = new Dictionary<string, bool>();

        #endregion


        #region Message Handling

        public static void RegisterForMessages()
        {
            StudyBrowserIncomingMediator.Instance.Register(
                StudyBrowserIncomingMessages.AllowExtendedQueryDataSourceUpdated, OnDataSourceUpdated);
        }

        /// <summary>
        /// Messages of any other type are ignored.
        /// </summary>
        private static void OnDataSourceUpdated(object obj)
        {
            DataSourceAllowExtendedQueriesMessage message = obj as DataSourceAllowExtendedQueriesMessage;
            if (message != null)
                _ExtendedQuerySources[message.DataSource] = message.AllowExtendedQueries;
        }

        #endregion


        #region Public Utility

        /// <summary>
        /// Sources that were never reported count as not allowing extended queries, so every call
        /// returns false before registration.
        /// </summary>
        public static bool DataSourceAllowsExtendedQueries(string dataSource)
        {
            return (_ExtendedQuerySources.ContainsKey(dataSource) == true && _ExtendedQuerySources[dataSource] == true);
        }

        #endregion

    }
}
