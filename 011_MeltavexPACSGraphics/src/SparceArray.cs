using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Represents a 3D grid of values, whose size can dynamically grow. 
    /// More space efficient and generally faster than using a BitStream3D directly.
    /// </summary>
    /// <remarks>
    /// Bounds are lazily calculated and not dynamically updated in this class. This is by design.
    /// </remarks>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SparceArray<T> : IIndexer<Vector3s, T>, IEnumerable<KeyValuePair<Vector3s, T>>
    {
        /// <summary>
        /// Freed or preallocated 64^3 blocks are kept here so GetNewArray can reuse them before
        /// allocating.
        /// </summary>
        private Queue<T[]> Recycles;
        /// <summary>
        /// The key is a block id from IntKey64, and each value holds the 64*64*64 cells of that
        /// block.
        /// </summary>
        private Dictionary<int, T[]> Values;

        //Cache of these so we can stop recreating them
        private Dictionary<int, FastIndexer> Indexers;

        /// <summary>
        /// Only Values is deep-copied. The recycles and cached fast indexers are not carried over.
        /// </summary>
        public SparceArray<T> Copy()
        {

            var pd = new SparceArray<T>();
            foreach (var item in Values)
            {

                pd.Values.Add(item.Key, (T[])item.Value.Clone());
            }
            return pd;
        }

        string DebuggerDisplay
        {
            get
            {
                return string.Format("SparceArray<{0}> blocks: {1} memory: {2}",
                    typeof(T).Name, Values.Count, Util.FormatMemory(MemoryUsage));
            }

        }

        /// <summary>Construct a A 3D grid of values, whose size varies </summary>
        public SparceArray()
        {
            Recycles = new Queue<T[]>();
            Values = new Dictionary<int, T[]>();
            Indexers = new Dictionary<int, FastIndexer>();
        }

        /// <summary>Construct a A 3D grid of values, whose size varies </summary>
        public SparceArray(int initialSize)
        {
            Recycles = new Queue<T[]>();
            Values = new Dictionary<int, T[]>();
            Indexers = new Dictionary<int, FastIndexer>();

            //Make initial recyles
            for (int i = 0; i < initialSize; i++)
                Recycles.Enqueue(new T[64 * 64 * 64]);
        }


        /// <summary>Gets an array intial to be 0 </summary>
        protected T[] GetNewArray()
        {
            if (Recycles.Count > 0)
                return Recycles.Dequeue();
            return new T[64 * 64 * 64];
        }

        /// <summary>How many allocated blocks are there</summary>
        public int Blocks { get { return Values.Count; } }

        /// <summary>
        /// Reading a cell in an unallocated block returns default(T) without allocating. Writing
        /// any value, including default(T), allocates the block.
        /// </summary>
        public T this[Vector3s position]
        {
            get
            {
                int key = position.IntKey64();
                T[] item;
                if (Values.TryGetValue(key, out item))
                {
                    int index = position.IntIndex64();
                    return item[index];
                }
                return default(T);
            }
            set
            {
                int key = position.IntKey64();
                int index = position.IntIndex64();
                T[] item;
                if (!Values.TryGetValue(key, out item))
                {
                    item = GetNewArray();
                    Values[key] = item;
                }

                item[index] = value;
            }
        }

        /// <summary>
        /// If the array is on an edge it will return the regular indexer
        /// Otherwise it will create a fast indexer that can indexes only inside a block
        /// This is faster for looping through, but it just indexes the array directly and is dangerous
        /// </summary>
        public IIndexer<Vector3s, T> GetFastNeighborIndexer(Vector3s v)
        {
            // Near a block edge, neighbor lookups may cross into another block, so the general
            // indexer is returned instead.
            if (v.OnEdge64()) return this;

            int key = v.IntKey64();
            T[] item;
            FastIndexer indexer;

            // A new block is allocated here if needed, so the returned indexer writes into the
            // stored array.
            if (!Values.TryGetValue(key, out item))
            {
                item = GetNewArray();
                Values[key] = item;
                indexer = new FastIndexer(item);
                Indexers[key] = indexer;
            }
            else if (!Indexers.TryGetValue(key, out indexer))
            {

                indexer = new FastIndexer(item);
                Indexers[key] = indexer;
            }

            return indexer;
        }

        /// <summary>
        /// If the array is on an edge it will return the regular indexer
        /// Otherwise it will create a fast indexer that can indexes only inside a block
        /// This is faster for looping through, but it just indexes the array directly and is dangerous
        /// </summary>
        public IIndexer<Vector3s, T> GetFastNeighborIndexer(Vector3s v, int step)
        {
            // step widens the edge margin, which allows neighbors up to step cells away.
            if (v.OnEdge64(step)) return this;

            int key = v.IntKey64();
            T[] item;
            FastIndexer indexer;

            if (!Values.TryGetValue(key, out item))
            {
                item = GetNewArray();
                Values[key] = item;
                indexer = new FastIndexer(item);
                Indexers[key] = indexer;
            }
            else if (!Indexers.TryGetValue(key, out indexer))
            {

                indexer = new FastIndexer(item);
                Indexers[key] = indexer;
            }

            return indexer;
        }


        public IEnumerator<KeyValuePair<Vector3s, T>> GetEnumerator()
        {
            foreach (KeyValuePair<int, T[]> bit in Values)
            {
                Vector3s point = Vector3s.FromIntKey64(bit.Key);

                // Cells equal to default(T) are skipped, so allocated but default cells are not
                // enumerated.
                for (int index = 0; index < 64 * 64 * 64; index++)
                {
                    var value = bit.Value[index];
                    if (!value.Equals(default(T)))
                    {
                        Vector3s v = Vector3s.FromIntIndex64(index);

                        //Make this the true vector and add to list
                        v.X += point.X;
                        v.Y += point.Y;
                        v.Z += point.Z;

                        yield return new KeyValuePair<Vector3s, T>(v, value);
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// The result is the minimum block origin, not the minimum set cell. If there are no
        /// blocks, it returns Vector3s.MaxValue.
        /// </summary>
        public Vector3s Min
        {
            get
            {
                Vector3s min = Vector3s.MaxValue;
                foreach (var key in Values.Keys)
                {
                    Vector3s point = Vector3s.FromIntKey64(key);
                    min = Vector3s.Min(min, point);
                }
                return min;
            }
        }

        public Vector3s Max
        {
            get
            {
                Vector3s max = Vector3s.MinValue;
                foreach (var key in Values.Keys)
                {
                    Vector3s point = Vector3s.FromIntKey64(key);
                    max = Vector3s.Max(max, point);
                }

                // The block origin is extended to the last cell of the block. For example, an
                // origin of 64 gives 127.
                max.X += 63;
                max.Y += 63;
                max.Z += 63;

                return max;
            }
        }


        /// <summary>Gets the vector that has the lowests value of container[the vector] </summary>
        public Vector3s MinVector<U>(System.Func<T, U> func) where U : System.IComparable<U>
        {

            try
            {
                // First throws InvalidOperationException when there are no non-default cells, and
                // that case returns Zero. The scan below also visits default cells, so func sees
                // them too.
                var first = this.First();
                Vector3s min = first.Key;
                U minVal = func.Invoke(first.Value);

                foreach (KeyValuePair<int, T[]> bit in Values)
                {
                    Vector3s point = Vector3s.FromIntKey64(bit.Key);

                    for (int index = 0; index < 64 * 64 * 64; index++)
                    {
                        var value = bit.Value[index];
                        var curInt = func.Invoke(value);

                        if (minVal.CompareTo(curInt) > 0)
                        {
                            minVal = curInt;
                            min = point + Vector3s.FromIntIndex64(index);
                        }

                    }
                }

                return min;
            }
            catch (System.InvalidOperationException)
            {
                return Vector3s.Zero;
            }
        }

        /// <summary>Gets the vector that has the Highest value of container[the vector] </summary>
        public Vector3s MaxVector<U>(System.Func<T, U> func) where U : System.IComparable<U>
        {

            try
            {

                var first = this.First();
                Vector3s max = first.Key;
                U maxVal = func.Invoke(first.Value);

                foreach (KeyValuePair<int, T[]> bit in Values)
                {
                    Vector3s point = Vector3s.FromIntKey64(bit.Key);

                    for (int index = 0; index < 64 * 64 * 64; index++)
                    {
                        var value = bit.Value[index];
                        var curInt = func.Invoke(value);

                        if (maxVal.CompareTo(curInt) < 0)
                        {
                            maxVal = curInt;
                            max = point + Vector3s.FromIntIndex64(index);
                        }

                    }
                }
                return max;
            }
            catch (System.InvalidOperationException)
            {
                return Vector3s.Zero;
            }
        }




        /// <summary>Approxmately how many bytes does this take up in memory</summary>
        public long MemoryUsage
        {
            get
            {
                // Recycled blocks count toward usage as well. Marshal.SizeOf requires T to be a
                // marshalable type.
                return (long)(Recycles.Count + Values.Count) * 64 * 64 * 64 * Marshal.SizeOf(default(T));
            }
        }

        // This method is useful for undo redo so we can make sure thinks don't change
        public bool EqualTo(SparceArray<T> other, System.Func<T, T, bool> comparer)
        {
            // Arrays are compared block by block. Two arrays with the same contents but different
            // sets of allocated blocks compare as unequal.
            if (this.Values.Count != other.Values.Count)
                return false;

            foreach (var chunk in this.Values)
            {
                T[] otherChunk;
                if (!other.Values.TryGetValue(chunk.Key, out otherChunk))
                    return false;

                for (int i = 0; i < otherChunk.Length; i++)
                {
                    if (!comparer(chunk.Value[i], otherChunk[i]))
                        return false;
                }
            }
            return true;

        }


        public BitStreamSystem HighlightNonDefault()
        {
            var toRet = new BitStreamSystem();
            var def = (default(T));
            foreach (KeyValuePair<int, T[]> bit in Values)
            {
                Vector3s point = Vector3s.FromIntKey64(bit.Key);

                for (int index = 0; index < 64 * 64 * 64; index++)
                {
                    var value = bit.Value[index];
                    if (!value.Equals(def))
                    {
                        Vector3s v = Vector3s.FromIntIndex64(index);

                        //Make this the true vector and add to list
                        v.X += point.X;
                        v.Y += point.Y;
                        v.Z += point.Z;
                        toRet[v] = true;
                    }
                }
            }

            return toRet;
        }




        public BitStreamSystem HighlightDifference(SparceArray<T> other, System.Func<T, T, bool> areEqual)
        {
            // The union of non-default cells from both arrays is built first. Only blocks present
            // in both are then compared, and cells that are equal are cleared.
            var toRet = HighlightNonDefault();
            toRet.OrBits(other.HighlightNonDefault());

            //now go back and remove non-differences
            foreach (KeyValuePair<int, T[]> bit in Values)
            {
                Vector3s point = Vector3s.FromIntKey64(bit.Key);


                T[] otherChunk;

                if (other.Values.TryGetValue(bit.Key, out otherChunk))
                {
                    for (int index = 0; index < 64 * 64 * 64; index++)
                    {
                        if (areEqual(bit.Value[index], otherChunk[index]))
                        {
                            Vector3s v = Vector3s.FromIntIndex64(index);

                            //Make this the true vector and add to list
                            v.X += point.X;
                            v.Y += point.Y;
                            v.Z += point.Z;
                            toRet[v] = false;
                        }
                    }
                }



            }


            return toRet;
        }



        /// <summary>
        /// This has no bounds awareness. Coordinates are reduced by IntIndex64 within the block, so
        /// it is only valid away from edges.
        /// </summary>
        protected class FastIndexer : IIndexer<Vector3s, T>
        {

            private T[] Array;

            public T this[Vector3s v]
            {
                get { return Array[v.IntIndex64()]; }
                set { Array[v.IntIndex64()] = value; }
            }


            public FastIndexer(T[] array)
            {
                this.Array = array;
            }
        }

    }

}
