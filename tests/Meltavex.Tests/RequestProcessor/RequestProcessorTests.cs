/*
 * Runs a request processor, built by reflection, through three cases: work in the background,
 * order set by the scheduler, and purging of queued requests. Each test submits DelegateRequest
 * objects and then blocks on wait handles that the request bodies or their Completed handlers set.
 * Every wait has a 10-second timeout, so a stalled processor fails the test instead of hanging it.
 * The ordering and purge tests allow one request at a time and hold the first one on a gate, so
 * later submissions stay pending until the test opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meltavex.Pacs.RequestProcessor;
using Xunit;

namespace Meltavex.Tests.RequestProcessor
{
    public class RequestProcessorTests
    {
        private sealed class LastFirstScheduler : IRequestScheduler
        {
            /// <summary>
            /// Returns the last of the pending requests. With them in submission order, the newest
            /// pending request runs first. An empty sequence would make Last throw.
            /// </summary>
            public IRequest GetNextRequest(IEnumerable<IRequest> requests, IRequestExecutionContext executionContext)
            {
                return requests.Last();
            }
        }

        // RequestProcessorManager.CreateRequestProcessor builds this internal class; these tests
        // make it directly (RequestProcessorManagerTests go through the manager).
        private static IRequestProcessor CreateRequestProcessor()
        {
            // Assembly.GetType takes a full type name, so this finds the type only outside any
            // namespace. Passing true makes a missing type throw instead of returning null.
            Type type = typeof(IRequestProcessor).Assembly.GetType("RequestProcessor2", true);
            return (IRequestProcessor)Activator.CreateInstance(type, "test", "runs requests");
        }

        [Fact]
        public void ASubmittedRequestRunsInTheBackground()
        {
            using (var processor = CreateRequestProcessor())
            {
                var done = new ManualResetEvent(false);
                // worker starts equal to caller, so the inequality check below fails if the body
                // never runs or runs on the submitting thread.
                int caller = Thread.CurrentThread.ManagedThreadId, worker = caller;
                var request = new DelegateRequest(() => { worker = Thread.CurrentThread.ManagedThreadId; });
                request.Completed += (s, e) => done.Set();

                processor.SubmitRequest(request);

                Assert.True(done.WaitOne(10000));
                Assert.Equal(RequestState.Completed, request.State);
                Assert.NotEqual(caller, worker);
            }
        }

        [Fact]
        public void TheSchedulerPicksWhichPendingRequestRunsNext()
        {
            using (var processor = CreateRequestProcessor())
            {
                processor.MaximumConcurrentRequests = 1;
                processor.RequestScheduler = new LastFirstScheduler();
                var gate = new ManualResetEvent(false);
                var started = new ManualResetEvent(false);
                var order = new List<string>();
                var allDone = new CountdownEvent(3);
                Func<string, DelegateRequest> make = name =>
                {
                    // A sets started and then holds the only slot until the gate opens, so B and C
                    // are both pending when the scheduler next picks. order is locked because the
                    // bodies run on processor threads.
                    var r = new DelegateRequest(() => { if (name == "A") { started.Set(); gate.WaitOne(10000); } lock (order) order.Add(name); });
                    r.Completed += (s, e) => allDone.Signal();
                    return r;
                };
                var a = make("A");

                processor.SubmitRequest(a);
                Assert.True(started.WaitOne(10000));
                processor.SubmitRequest(make("B"));
                processor.SubmitRequest(make("C"));
                gate.Set();

                Assert.True(allDone.Wait(10000));
                // A ran first. The scheduler then chose C, the last of the pending B and C, and B
                // ran after it.
                Assert.Equal(new[] { "A", "C", "B" }, order);
            }
        }

        [Fact]
        public void PurgeCancelsTheRequestsStillWaiting()
        {
            using (var processor = CreateRequestProcessor())
            {
                processor.MaximumConcurrentRequests = 1;
                var gate = new ManualResetEvent(false);
                var started = new ManualResetEvent(false);
                var running = new DelegateRequest(() => { started.Set(); gate.WaitOne(10000); });
                var waiting = new DelegateRequest(() => { });

                processor.SubmitRequest(running);
                Assert.True(started.WaitOne(10000));
                processor.SubmitRequest(waiting);
                // Purge runs while running holds the only slot, so waiting has not started. The
                // test checks its state right after, without waiting on the processor.
                processor.Purge();
                gate.Set();

                Assert.Equal(RequestState.Cancelled, waiting.State);
            }
        }
    }
}
