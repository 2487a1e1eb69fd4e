using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A weight/data pair held by the priority queues, ordered by its weight.
    /// </summary>
    internal struct struct_PriorityQuePair<TPriority, TValue> : IComparable<struct_PriorityQuePair<TPriority, TValue>> where TPriority : IComparable<TPriority>
    {
        /// <summary>
        /// Only the weight takes part in comparison, so pairs with equal weights compare as equal
        /// whatever their data.
        /// </summary>
        public TPriority weight;
        public TValue data;

        public struct_PriorityQuePair(TPriority weight, TValue data)
        {
            this.weight = weight;
            this.data = data;
        }

        public int CompareTo(struct_PriorityQuePair<TPriority, TValue> other)
        {
            return weight.CompareTo(other.weight);
        }
    }

    /// <summary>
    /// PriorityQueue using a binary heap.
    /// </summary>
    public partial class PriorityQueueHeap<TPriority,TValue> : IPriorityQueue<TPriority,TValue> where TPriority : IComparable<TPriority>
    {
        /// <summary>
        /// heap[0] holds smallest priority, so for queue it's the top item
        /// </summary>
        List<struct_PriorityQuePair<TPriority, TValue>> heap = new List<struct_PriorityQuePair<TPriority, TValue>>();
        public PriorityQueueHeap() {}
        public PriorityQueueHeap(int capacity)
        {
            heap.Capacity = capacity;
        }

        #region IPriorityQueue Members
        public int Count { get { return heap.Count; } }
        /// <summary>
        /// heap[0] is the smallest weight; both peeks throw ArgumentOutOfRangeException on an empty
        /// queue.
        /// </summary>
        public TValue PeekData() { return heap[0].data; }
        public TPriority PeekWeight() { return heap[0].weight; }

        public void Enqueue(TValue data, TPriority weight)
        {
            int index = heap.Count;
            heap.Add(new struct_PriorityQuePair<TPriority, TValue>(weight, data));

			while (index != 0) { // if we haven't bubbled to the top...
				// Parent of index i is (i-1)/2, for example index 5 has parent 2 and index 6 also
				// has parent 2.
				int parentIndex = (index-1)>>1;
                
				// Stopping on equal weights leaves a new item below earlier items of the same
				// weight; this keeps the sift short but does not by itself make the heap
				// first-in-first-out.
				if (weight.CompareTo(heap[parentIndex].weight) >= 0) // if our weight is greater than or equal to the parent, we're done
					break;

				SwitchElements (index, parentIndex); // swap the items, because our priority is higher than the parent's
				index = parentIndex; // walk up to the parent
			}
        }
        #endregion

        #region ToString() related
        /// <summary>
        /// Writes the heap tree cool so that it can be printed
        /// Example:
        ///                5
        ///       2                 3
        /// 15          6       8
        /// </summary>
        public string ToTraceString()
        {
            int pad_length = 4;
            StringBuilder strg = new StringBuilder();
            // Number of tree levels, for example 6 items give floor(log2 6)+1 = 3; with an empty
            // heap Log returns negative infinity.
            int height = (int)(Math.Log((double)heap.Count, 2))+1;
            int curr_height = -1;

            for(int i = 0; i < heap.Count; i++)
            {
                int height_current_node = (int)(Math.Log((double)(i+1), 2));
                // Width in slots for a node on this level, for example height 3 at level 1 gives
                // 2^2-1 = 3 slots, each pad_length characters wide.
                int available_spaces_cur_ht = (int)Math.Pow(2, height - height_current_node) - 1;
                int space_before_one = available_spaces_cur_ht / 2;

                if (height_current_node != curr_height)
                {

                    curr_height = height_current_node;   // change in height thus a spacebar needs to be added
                    strg.AppendLine();

                    strg.AppendFormat("{0," + (space_before_one * pad_length) + "}", string.Empty);                    
                }
                else
                {
                    strg.AppendFormat("{0," + (available_spaces_cur_ht * pad_length) + "}", string.Empty);     
                }
                    strg.AppendFormat("{0,"+pad_length+"}", heap[i].weight.ToString());
            }

            return strg.ToString();
        }
        #endregion

        protected void SwitchElements(int i, int j)
        {
            struct_PriorityQuePair<TPriority, TValue> temp = heap[i];
            heap[i] = heap[j];
            heap[j] = temp;
        }

        /// <summary>
        /// Gets the list of values in heap order; not actually sorted
        /// </summary>
        public IEnumerable<TValue> GetValues()
        {
            return heap.Select(i => i.data);
        }

        /// <summary>
        /// Slow! Gets the list of values in order by de-queueing a copy of the queue, then restores the original.
        /// </summary>
        public IEnumerable<TValue> GetSortedValues()
        {
            // The dequeues work on a copy and the original list is put back after the last item,
            // so the caller sees no change.
            var original = heap;
            heap = heap.ToList();
            // Being an iterator, nothing runs until enumeration starts; if enumeration stops
            // early, heap is left pointing at the partly emptied copy.
            while (Count > 0)
            {
                yield return Dequeue();
            }
            heap = original;
        }
    }

    /// <summary>
    /// A PriorityQueue class using a linear search to insert new items
    /// </summary>
    public class PriorityQueueSorted<TPriority,TValue> : IPriorityQueue<TPriority,TValue> where TPriority: IComparable<TPriority>
    {
        List<struct_PriorityQuePair<TPriority, TValue>> items = new List<struct_PriorityQuePair<TPriority, TValue>>();
        public PriorityQueueSorted() { }
        public PriorityQueueSorted(int capacity)
        {        
            items.Capacity = capacity;
        }

        #region IPriorityQueue Members
        public int Count { get { return items.Count; } }
        public void Enqueue(TValue data, TPriority weight)
        {
            struct_PriorityQuePair<TPriority, TValue> item = new struct_PriorityQuePair<TPriority, TValue>(weight, data);
            // BinarySearch compares only weights; the complement of a negative result is the
            // insertion point that keeps the list sorted.
            int index = items.BinarySearch(item);
            if (index < 0)
            {
                items.Insert(~index, item);
            }
            else
            {
                // On a weight match the new item goes before the item found, so among equal
                // weights the order is not first-in-first-out.
                items.Insert(index, item);
            }
        }

        public TValue Dequeue()
        {
            if (items.Count == 0)
                throw new Exception("Cannot get an item from an empty PriorityQueue.");
            TValue val = items[0].data;
            // RemoveAt(0) shifts every remaining item, so each dequeue costs O(n).
            items.RemoveAt(0);
            return val;
        }
        #endregion     
    }

    /// <summary>
    /// A thread unsafe PriorityQueue built off of SortedDictionary.
    /// </summary>
    public class PriorityQueueDictionary<TPriority,TValue> : IPriorityQueue<TPriority,TValue> where TPriority: IComparable<TPriority>
    {
        int count;
        /// <summary>
        /// One FIFO queue per distinct weight, kept in ascending weight order; queues emptied by
        /// Dequeue are left in the dictionary.
        /// </summary>
        SortedDictionary<TPriority, Queue<TValue>> items;
        public PriorityQueueDictionary()
        {
            items = new SortedDictionary<TPriority, Queue<TValue>>();
            count = 0;
        }

        #region IPriorityQueue Members
        public int Count { get { return count; } }
        public void Enqueue(TValue item, TPriority prio)
        {
            if(!items.ContainsKey(prio)) 
            {
                items.Add(prio, new Queue<TValue>());
                // The recursive call now finds the key and goes through the else branch, so count
                // is raised in one place only.
                Enqueue(item,prio); 
            }
            else
            {
                items[prio].Enqueue(item);
                ++count;
            }
        }

        public TValue Dequeue()
        {
            if (count <= 0) throw new Exception("Please check that priorityQueue is not empty before dequeing");
            // Returns from the first non-empty queue in ascending order, that is the lowest
            // weight, first in first out.
            foreach (Queue<TValue> q in items.Values)
            {
                if (q.Count > 0) { --count; return q.Dequeue(); }
            }
            return default(TValue);
        }
        #endregion
    }
}    
