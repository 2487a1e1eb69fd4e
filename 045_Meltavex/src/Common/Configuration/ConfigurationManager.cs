using System;
using System.Collections.Generic;
using System.Threading;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Hands the server's configurations to the registered processors: when started on a store,
    /// and every few minutes after, each processor gets the configuration of its type, or reverts
    /// to its defaults when the store has none.
    /// </summary>
    public static class ConfigurationManager
    {
        private static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(5);
        private static readonly List<IConfigurationProcessor> _processors = new List<IConfigurationProcessor>();
        private static readonly object _sync = new object();
        private static IConfigurationStore _store;
        private static Timer _timer;

        public static void Add(IConfigurationProcessor processor)
        {
            lock (_sync)
            {
                if (!_processors.Contains(processor))
                    _processors.Add(processor);
            }
        }

        public static void Remove(IConfigurationProcessor processor)
        {
            lock (_sync)
            {
                _processors.Remove(processor);
            }
        }

        public static void Start(IConfigurationStore store)
        {
            if (store == null)
                throw new ArgumentNullException("store");

            lock (_sync)
            {
                Stop();
                _store = store;
                _timer = new Timer(Refresh, store, TimeSpan.Zero, RefreshInterval);
            }
        }

        public static void Stop()
        {
            lock (_sync)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                _store = null;
            }
        }

        /// <summary>
        /// One pass over the processors. A processor whose configuration cannot be read or
        /// applied keeps what it has; the others still run.
        /// </summary>
        private static void Refresh(object state)
        {
            var store = (IConfigurationStore)state;
            IConfigurationProcessor[] processors;
            lock (_sync)
            {
                if (_store != store)
                    return;
                processors = _processors.ToArray();
            }

            foreach (IConfigurationProcessor processor in processors)
            {
                try
                {
                    Configuration configuration = store.GetConfiguration(processor.ConfigurationType);
                    if (configuration == null)
                        processor.RevertToDefault();
                    else
                        processor.Process(configuration);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
