/*
 * Tests RequestProcessorManager as a shared Unity instance and one processor created through it.
 * The processor is limited to one request at a time, so two requests submitted in turn must run in
 * that order. Each request's Completed handler signals a CountdownEvent of 2, which the test waits
 * on with a timeout. The test then checks the order, each request's final state, that the thrown
 * exception reaches both StateData and the Completed arguments, and the processor's
 * processed-requests counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Meltavex.Pacs.RequestProcessor;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Meltavex.Tests.RequestProcessor
{
    public class RequestProcessorManagerTests
    {
        // The Bootstrapper registers the manager as one shared instance; the viewer resolves it and
        // creates its processors through it (DicomViewer.InitializeRequestProcessors).
        [Fact]
        public void TwoRequestsRunInOrderAndAFailingOneReportsItsError()
        {
            var container = new UnityContainer();
            // ContainerControlledLifetimeManager keeps one instance per container, so both Resolve
            // calls must return the same manager.
            container.RegisterType<RequestProcessorManager>(new ContainerControlledLifetimeManager());
            using (var manager = container.Resolve<RequestProcessorManager>())
            {
                Assert.Same(manager, container.Resolve<RequestProcessorManager>());
                IRequestProcessor networkIo = manager.CreateRequestProcessor("Network I/O", "Processes network requests such as database queries.");
                // With one request at a time, the run order equals the submit order that the
                // assertions check.
                networkIo.MaximumConcurrentRequests = 1;
                Assert.Contains(networkIo, manager.RequestProcessors);

                var order = new List<string>();
                var completed = new List<AsyncCompletedEventArgs>();
                var done = new CountdownEvent(2);
                // The lists are locked because request bodies and Completed handlers write them
                // while the test thread waits.
                var query = new DelegateRequest(() => { lock (order) order.Add("query"); });
                var failure = new InvalidOperationException("archive offline");
                var failing = new DelegateRequest(() => { lock (order) order.Add("failing"); throw failure; });
                foreach (var request in new[] { query, failing })
                {
                    // completed[0] is taken as the query's result, which holds because the
                    // requests finish in submit order.
                    request.Completed += (s, e) => { lock (completed) completed.Add(e); done.Signal(); };
                    networkIo.SubmitRequest(request);
                }

                // Wait returns false after 10 s, failing the test instead of hanging it.
                Assert.True(done.Wait(10000));
                Assert.Equal(new[] { "query", "failing" }, order);
                Assert.Equal(RequestState.Completed, query.State);
                Assert.Null(completed[0].Error);
                Assert.Equal(RequestState.Error, failing.State);
                Assert.Same(failure, failing.StateData);
                Assert.Same(failure, completed[1].Error);
                // The processor's own monitor counts both requests (the execution contexts add to it).
                var processed = networkIo.PerformanceMonitor.PerformanceCounters.Single(c => c.Name == "Number of Requests Processed");
                // The counter may be updated after Completed fires, so it is polled up to 100
                // times at 50 ms, about 5 s.
                for (int i = 0; i < 100 && processed.Value < 2; i++) Thread.Sleep(50);
                Assert.Equal(2UL, processed.Value);
            }
        }
    }
}
