using System;

namespace Meltavex.PACS.Graphics
{
    public partial class PriorityQueueHeap<TPriority,TValue>
    {
        /// <summary>
        /// Removes and returns the item of smallest weight: the last item moves to the top and
        /// sinks until both children weigh at least as much.
        /// </summary>
        public TValue Dequeue()
        {
            if (heap.Count == 0)
                throw new InvalidOperationException("Cannot get an item from an empty PriorityQueue.");
            TValue result = heap[0].data;
            int last = heap.Count - 1;
            heap[0] = heap[last];
            heap.RemoveAt(last);

            int index = 0;
            while (true)
            {
                int left = 2 * index + 1;
                if (left >= heap.Count)
                    break;
                int right = left + 1;
                int smallest = (right < heap.Count && heap[right].weight.CompareTo(heap[left].weight) < 0) ? right : left;
                if (heap[index].weight.CompareTo(heap[smallest].weight) <= 0)
                    break;
                SwitchElements(index, smallest);
                index = smallest;
            }
            return result;
        }
    }
}
