/*
 * Checks that NotifyColleagues calls every callback registered for a message, in registration
 * order. It also checks that a callback registered with a type is not removed by an Unregister
 * that gives no type. A message nobody registered for calls nothing.
 */
using System;
using System.Collections.Generic;
using Meltavex.Shared.Messaging;
using Xunit;

namespace Meltavex.Tests.Messaging
{
    public class MediatorTests
    {
        [Fact]
        public void NotifyReachesTheCallbacksOfTheMessageUntilUnregisteredWithTheirType()
        {
            var mediator = new Mediator<string>();
            var calls = new List<string>();
            Action<object> first = a => calls.Add("first " + a);
            Action<object> second = a => calls.Add("second " + a);
            mediator.Register("changed", first);
            mediator.Register("changed", second, typeof(MediatorTests));

            mediator.NotifyColleagues("changed", 1);
            // second was registered with typeof(MediatorTests), so this untyped Unregister leaves
            // it in place; that is why "second 2" is expected.
            mediator.Unregister("changed", second);
            mediator.Unregister("changed", first);
            mediator.NotifyColleagues("changed", 2);
            // "other" has no callbacks: nothing is added and nothing throws.
            mediator.NotifyColleagues("other", 3);

            Assert.Equal(new[] { "first 1", "second 1", "second 2" }, calls);
        }
    }
}
