/*
 * Checks that running an Executable logs a debug message naming its type through the static
 * PacsApplication.LogRequest event, and that setting IsTimingEnabled to false stops that message.
 * Because the event is static, each test removes its handler and shuts down its application in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Xunit;

namespace Meltavex.Tests.ComponentModel
{
    public class LogRequestTests
    {
        /// <summary>
        /// A product with no service providers, only what a PacsApplication needs to be
        /// constructed.
        /// </summary>
        private sealed class Product : ProductDefinition
        {
            public override IEnumerable<string> ServiceProviders { get { return new string[0]; } }
            public override void InitializePackages() { }
            public override void RegisterServices(string name, IPacsServiceProvider serviceProvider) { }
        }

        private sealed class Job : Executable
        {
            /// <summary>
            /// An empty body, so the only message expected from Execute is the timing metric.
            /// </summary>
            protected override void OnExecute(object execParams) { }
        }

        [Fact]
        public void AnExecutablesRunIsTimedAndTheLogRequestReachesTheApplication()
        {
            var application = new PacsApplication(new Product());
            var received = new List<LogRequestEventArgs>();
            // Every PacsApplication made in this process forwards log requests (none unsubscribes),
            // so only those this application passes on count.
            EventHandler<LogRequestEventArgs> listener = (s, e) => { if (ReferenceEquals(application, s)) received.Add(e); };
            PacsApplication.LogRequest += listener;
            try
            {
                new Job().Execute("p");
            }
            finally
            {
                PacsApplication.LogRequest -= listener;
                application.Shutdown();
            }

            // Assert.Single fails on zero matches and also on more than one.
            var metric = Assert.Single(received, e => e.Message.Contains("Executing: Job"));
            Assert.Equal(LogLevel.Debug, metric.LogLevel);
        }

        [Fact]
        public void AnExecutableWithTimingTurnedOffLogsNoMetric()
        {
            var application = new PacsApplication(new Product());
            var received = new List<LogRequestEventArgs>();
            // This handler does not filter by sender, because the test only checks that no
            // matching message arrives.
            EventHandler<LogRequestEventArgs> listener = (s, e) => received.Add(e);
            PacsApplication.LogRequest += listener;
            try
            {
                new Job { IsTimingEnabled = false }.Execute("p");
            }
            finally
            {
                PacsApplication.LogRequest -= listener;
                application.Shutdown();
            }

            Assert.DoesNotContain(received, e => e.Message.Contains("Executing: Job"));
        }
    }
}
