using System.Collections.Generic;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// This class just serves like a static registry of clients and their callbacks.
    /// </summary>
    public class HostReadyClientNotifier
    {
        private static readonly Dictionary<string, IClientCallBack> _addressDictionary = new Dictionary<string, IClientCallBack>();

        /// <summary>
        /// adds an entry in the dictionary - i.e register a client and its call back method.
        /// </summary>
        /// <param name="address">uniquely identifies the client</param>
        /// <param name="callback">the callback method that will be called once the host becomes ready.</param>
        public static void AddClientCallBack(string address, IClientCallBack callback)
        {
            lock (_addressDictionary)
            {
                if (_isHostReady)
                {
                    callback.HostReady();
                }
                else
                {
                    _addressDictionary[address] = callback;
                }
            }
        }

        /// <summary>
        /// calls each and every client once the host becomes ready.
        /// </summary>
        public static void NotifyClients()
        {
            lock (_addressDictionary)
            {
                _isHostReady = true;

                foreach (KeyValuePair<string, IClientCallBack> item in _addressDictionary)
                {
                    item.Value.HostReady();
                }
            }
        }

        private static bool _isHostReady = false;

        /// <summary>
        /// checks if the host is ready or not.
        /// </summary>
        /// <returns></returns>
        public static bool IsHostReady()
        {
            return _isHostReady;
        }
    }
}
