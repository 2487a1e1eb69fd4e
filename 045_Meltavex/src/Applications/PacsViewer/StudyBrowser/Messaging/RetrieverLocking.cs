using System.Collections.Generic;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Keeps one request number per context so background work can tell whether it has been
    /// superseded.
    /// </summary>
    public class RetrieverLocking
    {
        #region Members

        public const int StudyBrowserContext = 1;

        #region Thread Lock Variables

        private readonly object _requestLock = new object();
        private readonly Dictionary<int, uint> _requestDictionary = new Dictionary<int, uint>();

        #endregion
        #endregion

        /// <summary>
        /// Generate a new request number for the specified context.
        /// </summary>
        /// <param name="key">The context for this request number.</param>
        /// <returns>The current (new) request number.</returns>
        public uint GenerateRequest(int key)
        {
            lock (_requestLock)
            {
                // The first request in a context is 0; each later one adds 1, wrapping past
                // uint.MaxValue back to 0.
                if (!_requestDictionary.ContainsKey(key))
                {
                    _requestDictionary[key] = 0;
                }
                else
                {
                    _requestDictionary[key]++;
                }
            }

            return _requestDictionary[key];
        }

        /// <summary>
        /// Check to see if the specified request number is the latest request number in the context.
        /// If new requests have been received, and no longer supercede this requestId, then the call
        /// will return false.
        /// </summary>
        /// <param name="key">The context of the request number.</param>
        /// <param name="requestId">The request number to check.</param>
        /// <returns>true if this is the latest request number for this context, false otherwise.</returns>
        public bool IsLatestRequest(int key, uint requestId)
        {
            lock (_requestLock)
            {
                // A context with no request yet is never current.
                return _requestDictionary.ContainsKey(key) ? (_requestDictionary[key] == requestId) : false;
            }
        }
    }
}
