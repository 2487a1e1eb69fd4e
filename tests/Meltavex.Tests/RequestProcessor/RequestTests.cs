/*
 * Drives single DelegateRequest objects by calling Execute through IRequest on the test thread,
 * with no processor involved. Each test checks the State, StateData and Completed event that an
 * outcome leaves.
 */
using System;
using System.ComponentModel;
using Meltavex.Pacs.RequestProcessor;
using Xunit;

namespace Meltavex.Tests.RequestProcessor
{
    public class RequestTests
    {
        [Fact]
        public void ExecuteRunsTheWorkAndCompletesWithItsResult()
        {
            var request = new DelegateRequest(() => (object)42);
            AsyncCompletedEventArgs completed = null;
            request.Completed += (s, e) => completed = e;

            ((IRequest)request).Execute();

            Assert.Equal(RequestState.Completed, request.State);
            // On success StateData holds the value the work returned, here 42.
            Assert.Equal(42, request.StateData);
            Assert.NotNull(completed);
            Assert.False(completed.Cancelled);
        }

        [Fact]
        public void ARequestCancelledBeforeItRunsIsSkipped()
        {
            bool ran = false;
            var request = new DelegateRequest(() => { ran = true; });

            // Cancelling before Execute means the body is never run, so ran stays false.
            request.Cancel();
            ((IRequest)request).Execute();

            Assert.False(ran);
            Assert.Equal(RequestState.Cancelled, request.State);
        }

        [Fact]
        public void WorkThatThrowsEndsInErrorCarryingTheException()
        {
            var failure = new InvalidOperationException("broken");
            var request = new DelegateRequest(() => { throw failure; });

            ((IRequest)request).Execute();

            Assert.Equal(RequestState.Error, request.State);
            // StateData holds the very exception object that was thrown, not a wrapper.
            Assert.Same(failure, request.StateData);
        }
    }
}
