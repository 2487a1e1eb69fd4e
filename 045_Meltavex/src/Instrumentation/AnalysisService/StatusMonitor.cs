using System;
using System.Threading;

namespace Meltavex.Instrumentation.AnalysisService
{
    /// <summary>
    /// Asks its provider for the status every configured number of minutes, hands it to
    /// ProcessStatus and then resets the provider. The interval is read at each minute, so a
    /// subclass may change it after construction.
    /// </summary>
    public abstract class StatusMonitor<T> : IDisposable
    {
        private readonly IStatusProvider<T> _statusProvider;
        private readonly Timer _timer;
        private int _minutesSinceUpdate;

        protected StatusMonitor(string name, IStatusProvider<T> statusProvider)
        {
            if (statusProvider == null)
            {
                throw new ArgumentNullException("statusProvider");
            }

            Name = name;
            _statusProvider = statusProvider;
            MyConfiguration = new IntervalBasedMonitorConfiguration();
            _timer = new Timer(OnMinute, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        }

        public string Name { get; private set; }

        protected IntervalBasedMonitorConfiguration MyConfiguration { get; private set; }

        protected abstract void ProcessStatus(T status);

        /// <summary>
        /// Processes the provider's status now and starts a new period.
        /// </summary>
        public void Update()
        {
            ProcessStatus(_statusProvider.GetStatus());
            _statusProvider.ResetStatus();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void OnMinute(object state)
        {
            if (Interlocked.Increment(ref _minutesSinceUpdate) < MyConfiguration.UpdateEveryXMinutes)
            {
                return;
            }
            _minutesSinceUpdate = 0;

            try
            {
                Update();
            }
            catch (Exception e)
            {
                Logging.Default.Error(String.Format("{0} could not process the status.", Name), e);
            }
        }
    }
}
