/*
 * Merges tool configurations from registered collectors into one array, and is itself a collector.
 * Each GetCustomToolData call rebuilds the cache by querying every provider in registration order,
 * keying entries by ToolIdentifier. It then copies the cached values out.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.Configuration;

namespace Meltavex.Common.Interfaces
{
    public class ToolConfigurationManager : IToolConfigurationDataCollector
    {
        private Dictionary<string, ToolConfiguration> cachedTools = new Dictionary<string, ToolConfiguration>();
        private List<IToolConfigurationDataCollector> providers = new List<IToolConfigurationDataCollector>();

        public ToolConfigurationManager()
        {
        }

        public ToolConfiguration[] GetCustomToolData()
        {
            List<ToolConfiguration> cTools = new List<ToolConfiguration>();
            // The cache is rebuilt on every call, so providers added or cleared since the last
            // call take effect without any explicit invalidation.
            RegenerateToolData();
            foreach (string key in cachedTools.Keys)
            {
                cTools.Add(cachedTools[key]);
            }
            return cTools.ToArray();
        }


        public void AddToolCollector(IToolConfigurationDataCollector toolDataCollector)
        {
            // Registering the same collector again is ignored, so each collector is queried only
            // once per rebuild.
            if (!providers.Contains(toolDataCollector))
            {
                providers.Add(toolDataCollector);
            }
        }

        public void ClearToolCollectors()
        {
            providers.Clear();
        }

        private void RegenerateToolData()
        {
            cachedTools.Clear();
            foreach (IToolConfigurationDataCollector p in providers)
            {
                foreach (ToolConfiguration c in p.GetCustomToolData())
                {
                    // The first configuration seen for an identifier wins. Later duplicates, from
                    // a later provider or the same one, are dropped.
                    if (!cachedTools.ContainsKey(c.ToolIdentifier))
                    {
                        cachedTools.Add(c.ToolIdentifier, c);
                    }
                }
            }
        }
    }
}
