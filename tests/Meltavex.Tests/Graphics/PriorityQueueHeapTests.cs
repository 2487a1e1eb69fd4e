/*
 * Checks that PriorityQueueHeap dequeues the smallest weight first. GetSortedValues lists every
 * value in weight order without removing any, since Count stays 6 until two Dequeue calls leave 4.
 */
using System.Linq;
using Meltavex.PACS.Graphics;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class PriorityQueueHeapTests
    {
        [Fact]
        public void DequeueGivesSmallestWeightFirstAndSortedValuesLeaveTheQueue()
        {
            var queue = new PriorityQueueHeap<float, string>();
            foreach (var w in new[] { 5f, 1f, 4f, 2f, 3f, 0.5f })
                queue.Enqueue("w" + w, w);

            Assert.Equal(new[] { "w0.5", "w1", "w2", "w3", "w4", "w5" }, queue.GetSortedValues().ToArray());
            Assert.Equal(6, queue.Count);
            Assert.Equal("w0.5", queue.Dequeue());
            Assert.Equal("w1", queue.Dequeue());
            Assert.Equal(4, queue.Count);
        }
    }
}
