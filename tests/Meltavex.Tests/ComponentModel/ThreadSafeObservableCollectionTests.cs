/*
 * Uses PlugInFactoryService and its PlugIns collection. With single calls, the test checks the
 * collection change events and their indexes, lookup by UID, and the refusal of a duplicate. Under
 * concurrency, eight parallel workers each register 200 factories while enumerating, and every
 * registration and every event must be kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Xunit;

namespace Meltavex.Tests.ComponentModel
{
    public class ThreadSafeObservableCollectionTests
    {
        private sealed class Factory : IPlugInFactory
        {
            /// <summary>
            /// A new GUID for each instance, so each factory is a distinct plug-in.
            /// </summary>
            public Guid UID { get; } = Guid.NewGuid();
            public string Name { get { return "f"; } }
            public string Description { get { return "d"; } }
            public Image Image { get { return null; } }
            public object CreateInstance() { return null; }
        }

        [Fact]
        public void RegisteringAndUnregisteringAPlugInRaisesAddAndRemoveWithTheIndex()
        {
            var service = new PlugInFactoryService<IPlugInFactory>();
            var first = new Factory();
            var second = new Factory();
            // Registered before subscribing, so the first recorded event is for second, added at
            // index 1.
            service.RegisterPlugInFactory(first);
            var events = new List<NotifyCollectionChangedEventArgs>();
            service.PlugIns.CollectionChanged += (s, e) => events.Add(e);

            service.RegisterPlugInFactory(second);
            service.UnregisterPlugInFactory(first);

            Assert.Equal(NotifyCollectionChangedAction.Add, events[0].Action);
            Assert.Equal(1, events[0].NewStartingIndex);
            Assert.Equal(NotifyCollectionChangedAction.Remove, events[1].Action);
            Assert.Same(first, events[1].OldItems[0]);
            // first was removed from index 0, where it was the only entry before second was added.
            Assert.Equal(0, events[1].OldStartingIndex);
            Assert.Same(second, service.GetPlugInFactory(second.UID));
            // Registering a factory that is already present throws.
            Assert.Throws<InvalidOperationException>(() => service.RegisterPlugInFactory(second));
        }

        [Fact]
        public void ChangesFromManyThreadsAreAllKeptAndAllReported()
        {
            var service = new PlugInFactoryService<IPlugInFactory>();
            int added = 0;
            // Interlocked is used because the handler runs on many threads at once.
            service.PlugIns.CollectionChanged += (s, e) => System.Threading.Interlocked.Increment(ref added);

            Parallel.For(0, 8, _ =>
            {
                for (int i = 0; i < 200; i++)
                {
                    service.RegisterPlugInFactory(new Factory());
                    // Enumerates while other workers add; this must neither throw nor lose
                    // entries.
                    foreach (var plugIn in service.PlugIns) { }
                }
            });

            // 8 workers × 200 registrations = 1600 entries and 1600 events.
            Assert.Equal(1600, service.PlugIns.Count());
            Assert.Equal(1600, added);
        }
    }
}
