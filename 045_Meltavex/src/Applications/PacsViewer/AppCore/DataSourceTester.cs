/*
 * Keeps retrying data sources that are online but not in an OK state, one background thread per
 * source, while pausing those retries during high-resource operations. A mediator message sets a
 * shared busy flag, and a single-shot 30-second timer or the matching end message clears it again.
 * Start tears down any existing threads before spawning new ones, and a change to the data source
 * list triggers a full restart. Stop signals a shared event that ends every thread's wait loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Meltavex.Instrumentation;
using Meltavex.PACS.Data;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using Timer = System.Timers.Timer;
using System.Timers;

namespace Meltavex.Applications.PacsViewer.AppCore
{
    internal class DataSourceTester
    {
        private readonly DataSources _sourceManager;
        private readonly List<Thread> _testers = new List<Thread>();
        private readonly object _testersLock = new object();
        /// <summary>
        /// Shared by all tester threads: once set, each thread's wait returns true and its loop
        /// exits.
        /// </summary>
        private readonly ManualResetEvent _quitTesting = new ManualResetEvent(false);
        /// <summary>
        /// Written under _busyOpLock but read by the tester threads without it; while true, no
        /// source is tested.
        /// </summary>
        private bool _highResourceOperationInProgress;
        private readonly Timer _restoreOperationTimer;
        private readonly object _busyOpLock = new object();
        public DataSourceTester(DataSources sourceManager)
        {
            _sourceManager = sourceManager;
            _sourceManager.DataSourcesChanged += OnDataSourcesChanged;
            HighResourceOperationsMediator.Instance.Register(HighResourceMessages.HighResourceOperationStarted,
                OnHighCPUOperationStarted);
            HighResourceOperationsMediator.Instance.Register(HighResourceMessages.HigResourceOperationEnded,
                OnHighCPUOperationEnded);

            // AutoReset false makes it fire at most once per start, so the busy flag is cleared 30
            // seconds after a high-resource operation begins even if no end message arrives.
            _restoreOperationTimer = new Timer {Interval = 30000, AutoReset = false};
            _restoreOperationTimer.Elapsed += RestoreOperationTimerOnElapsed;
            _restoreOperationTimer.Stop();
        }

        /// <summary>
        /// If the workstation becomes stale and does not receive hires operation finish notification before the timer elapses, the datasource tester can still restart after this restore period.
        /// </summary>
        private void RestoreOperationTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            RestoreOperation();
        }
        private void OnHighCPUOperationEnded(object obj)
        {
            RestoreOperation();
        }
        /// <summary>
        /// Both the timer and the end message lead here; stopping the timer under the lock keeps a
        /// later elapse from acting on an operation that has already ended.
        /// </summary>
        private void RestoreOperation()
        {
            lock (_busyOpLock)
            {
                _restoreOperationTimer.Stop();
                _highResourceOperationInProgress = false;
            }
        }
        private void OnHighCPUOperationStarted(object obj)
        {
            lock (_busyOpLock)
            {
                // Starting again while already running restarts the 30-second countdown from this
                // latest start message.
                _restoreOperationTimer.Start();
                _highResourceOperationInProgress = true;
            }
        }

        public void Start()
        {
            // Stop leaves the quit event set, so it must be reset before new threads begin or
            // their loops would end after one pass.
            Stop();
            _quitTesting.Reset();

            lock (_testersLock)
            {
                // One thread per source that is online at this moment; sources added later are
                // picked up only when the list change calls Start again.
                foreach (DataSource source in _sourceManager.OnlineSources)
                {
                    Thread thread = new Thread(TestDataSource)
                    {
                        IsBackground = true,
                        Name = string.Format(Strings.TestingDataSource, source.SourceName)
                    };
                    thread.Start(source);
                    _testers.Add(thread);
                }
            }
        }

        public void Stop()
        {
            _quitTesting.Set();

            lock (_testersLock)
            {
                foreach (Thread thread in _testers)
                {
                    // Each thread gets up to one second to notice the quit signal, and any that is
                    // still running is aborted, so Stop can take about one second per thread.
                    if (!thread.Join(TimeSpan.FromSeconds(1)))
                    {
                        thread.Abort();
                    }
                }
                _testers.Clear();
            }
        }

        private void OnDataSourcesChanged()
        {
            Start();
        }

        /// <summary>
        /// Runs on its own thread with the source passed to Thread.Start; a null or non-DataSource
        /// argument skips the test but still loops until quit.
        /// </summary>
        private void TestDataSource(object obj)
        {
            TimeSpan waitTime = TimeSpan.FromSeconds(10);

            do
            {
                DataSource source = obj as DataSource;
                if (source != null)
                {
                    try
                    {
                        // A test runs only for sources not already OK, not in the middle of
                        // authenticating, and only while no high-resource operation is flagged.
                        if ((source.Status != DataSourceStatus.OK) &&
                            (!source.Authenticating) && (!_highResourceOperationInProgress))
                        {
                            source.Test(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and the loop continues, so one failed test does not
                        // stop later retries.
                        Logging.Default.Verbose(string.Format(Strings.DataSources0004, source.SourceName), ex);
                    }
                } 
                
                
            } while (!_quitTesting.WaitOne(waitTime));
        }
    }
}
