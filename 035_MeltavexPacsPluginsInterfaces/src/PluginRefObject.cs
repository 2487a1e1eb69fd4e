using System;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    public class PluginRefObject : MarshalByRefObject
    {
        /// <summary>
        /// Obtains a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns>Returns null.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting proxy never expires, so long-lived plugin objects
            // stay reachable across AppDomains.
            return null;
        }
    }

}
