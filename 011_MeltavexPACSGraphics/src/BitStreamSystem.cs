#region Imports

using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Meltavex.PACS.Collections;

#endregion

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A data structure for storing sparse binary data in blocks of BitStreams.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class BitStreamSystem : IBitStream, IIndexer<Vector3s, bool>, IPixelSource
    {
        #region FastIndexer
        /// <summary>
        /// Indexer that is faster than the general case since it only works
        /// inside of a BitStream.
        /// </summary>
        [Serializable]
        protected class FastIndexer : IIndexer<Vector3s, bool>
        {
            /// <summary>
            /// The one 64x64x64 block this indexer reads and writes. Coordinates outside that block
            /// wrap into it instead of reaching their own block.
            /// </summary>
            BitStream _stream;

            public bool this[Vector3s v]
            {
                get
                {
                    // With 63 as the mask, X, Y and Z reduce to their offsets inside a 64-wide
                    // block. For negative coordinates the bit mask still gives 0..63, where %
                    // would not.
                    const int m = 63;
                    int x, y, z, xyz;

                    // x = v.X % 64
                    x = v.X & m;

                    // y = v.Y % 64
                    y = v.Y & m;

                    // z = v.Z % 64
                    z = v.Z & m;

                    // Packs Y and Z into a 12-bit row index (Y in bits 0-5, Z in bits 6-11) and
                    // leaves X as the bit within that row. For example, Y=3 and Z=2 give row 3 |
                    // 128 = 131. The masks drop the block origin, so the result only matches when
                    // the wrapped stream is the block holding v.
                    xyz = (y) | (z << 6);

                    return _stream[xyz, x];
                }
                set
                {
                    const int m = 63;
                    int x, y, z, xyz;

                    // x = v.X % 64
                    x = v.X & m;

                    // y = v.Y % 64
                    y = v.Y & m;

                    // z = v.Z % 64
                    z = v.Z & m;

                    xyz = (y) | (z << 6);

                    _stream[xyz, x] = value;
                }
            }

            public FastIndexer(BitStream stream) { _stream = stream; }
        }
        #endregion

        #region Block Struct
        /// <summary>
        /// Container for a 3D position and a BitBlock.
        /// </summary>
        struct Block
        {
            public Vector3s Key;
            /// <summary>
            /// Holds the block's bits. Key is the block origin decoded from the dictionary key.
            /// </summary>
            public BitStream Value;

            public Block(Vector3s key, BitStream block) { Key = key; Value = block; }
        }
        #endregion

        // Storage for pooling BlockBits
        [NonSerialized]
        Queue<BitStream> _pool = new Queue<BitStream>();

        // Caches for FastIndexer
        [NonSerialized]
        Dictionary<int, FastIndexer> _fastIndexerCache = new Dictionary<int, FastIndexer>();

        // Stored data
        Dictionary<int, Tuple<BitStream,bool>> _streams = new Dictionary<int, Tuple<BitStream,bool>>();

        /// <summary>
        /// Creates an new BitStreamSystem.
        /// </summary>
        public BitStreamSystem() { }


        /// <summary>
        /// Creates a new BitStreamSystem allocating the given number of bitstreams.
        /// </summary>
        /// <param name="initialSize">Number of BitStreams to allocate initially.</param>
        public BitStreamSystem(int initialSize)
        {
            // Pre-fills the pool so that CreateBitStream can reuse 64x64x64 streams instead of
            // allocating them.
            for (int i=0; i<initialSize; i++)
                _pool.Enqueue(new BitStream(64,64,64));
        }

        /// <summary>
        /// Returns the number of blocks.
        /// </summary>
        public int Blocks
        {
            get { return _streams.Count; }
        }

        /// <summary>
        /// Gets or sets this object as a base64 string that can be encoded as XML.
        /// </summary>
        [XmlText]
        public string Octree
        {
            get
            {
                Stopwatch sw = Stopwatch.StartNew();
                try
                {
                    return Convert.ToBase64String(ToOctree(), Base64FormattingOptions.None);
                }
                finally
                {
                }
            }
            set
            {
                Stopwatch sw = Stopwatch.StartNew();
                try
                {
                    FromOctree(Convert.FromBase64String(value));
                }
                finally
                {
                }
            }
        }

        #region Octree Encoding

        byte[] ToOctree()
        {
            // Blocks with every bit set are written as their key alone. Empty blocks are written
            // nowhere, so they are gone after a round trip.
            var sparse  = _streams.Where(e=>e.Value.Item1.IsFull());
            var dense   = _streams.Where(e=>!e.Value.Item1.IsEmpty() && !e.Value.Item1.IsFull());

            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                // Write out the full blocks
                writer.Write((byte)2); // Write header as version 3

                // Count() and the later foreach each enumerate the Where query, so the dictionary
                // must not change between these two passes.
                writer.Write(sparse.Count());
                foreach (var item in sparse)
                {
                    writer.Write(item.Key);
                }
            
                // Write out the blocks
                writer.Write(dense.Count());

                // Blocks are encoded in parallel and written under a lock, so the order of dense
                // blocks in the output can vary between runs. Each record holds key, bit count,
                // byte length and bytes, and stays contiguous because of the lock.
                Parallel.ForEach(dense, (block)=>
                {
                    var encoded = Octree64.Encode(block.Value.Item1);
                    lock (writer)
                    {
                        writer.Write(block.Key);
                        // The bit count is stored, but FromOctree reads it and never uses it.
                        writer.Write(block.Value.Item1.Count());
                        writer.Write(encoded.Length);
                        writer.Write(encoded);
                    }
                });

                return ms.ToArray();
            }
        }

        void FromOctree(byte[] data)
        {
            // Loading replaces every existing block rather than merging with it.
            _streams.Clear();
            using (MemoryStream ms = new MemoryStream(data))
            {
                // Version 3 supports writing block with all bits set as just the key.
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    reader.ReadByte();

                    int sparse = reader.ReadInt32();
                    for (int i=0; i<sparse; i++)
                    {
                        int key = reader.ReadInt32();
                        Vector3s pos = Vector3s.FromIntKey64(key);
                        // A full block is rebuilt directly from its key with all bits set, because
                        // only the key was stored.
                        BitStream stream = new BitStream((int)pos.X, (int)pos.Y, (int)pos.Z, 64, 64, 64);
                        stream.SetAll(true);
                        _streams.Add(key, Tuple.Create(stream,false));
                    }

                    int dense = reader.ReadInt32();
                    Parallel.For(0, dense, (i)=>
                    {
                        int key, bits, length;
                        byte[] octree;

                        // The four reads for one record must stay under the same lock so that
                        // parallel iterations cannot interleave fields from different records.
                        lock (reader)
                        {
                            key     = reader.ReadInt32();
                            bits    = reader.ReadInt32();
                            length  = reader.ReadInt32();
                            octree  = reader.ReadBytes(length);
                        }

                        var stream = Octree64.Decode(octree);
                        var pos = Vector3s.FromIntKey64(key);
                        // The decoded stream gets its origin from the stored key, not from the
                        // encoded bytes.
                        stream.OverridePosition(pos.X,pos.Y,pos.Z);
                        
                        // Dictionary is not thread-safe, so adds from parallel iterations are
                        // serialized.
                        lock (_streams)
                        {
                            _streams.Add(key, Tuple.Create(stream,false));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// This is the gzip format. Each dense block is written as its key followed by its raw
        /// 64-bit words.
        /// </summary>
        byte[] Compress()
        {
            var sparse  = _streams.Where(e=>e.Value.Item1.IsFull());
            var dense   = _streams.Where(e=>!e.Value.Item1.IsEmpty() && !e.Value.Item1.IsFull());

            using (MemoryStream ms1 = new MemoryStream())
            using (GZipStream gzip  = new GZipStream(ms1, CompressionMode.Compress))
            using (BinaryWriter bw  = new BinaryWriter(gzip))
            {
                // Write out the full blocks
                bw.Write((byte)1); // Write header as version 2

                bw.Write(sparse.Count());
                foreach (var item in sparse)
                {
                    bw.Write(item.Key);
                }
            
                // Write out the blocks
                bw.Write(dense.Count());
                foreach (var block in dense)
                {
                    bw.Write(block.Key);
                    foreach (var l in block.Value.Item1.Bits)
                        bw.Write(l);
                }

                // Closing the gzip stream flushes the compressed trailer into ms1. Without it,
                // ToArray would return truncated data.
                gzip.Close();
                return ms1.ToArray();
            }
        }

        void Decompress(byte[] data)
        {
            _streams.Clear();
            using (MemoryStream ms1 = new MemoryStream(data))
            using (GZipStream gzip  = new GZipStream(ms1, CompressionMode.Decompress))
            using (BinaryReader br  = new BinaryReader(gzip))
            {
                br.ReadByte();

                int sparse = br.ReadInt32();
                for (int i=0; i<sparse; i++)
                {
                    int key = br.ReadInt32();
                    Vector3s pos = Vector3s.FromIntKey64(key);
                    BitStream block = new BitStream((int)pos.X, (int)pos.Y, (int)pos.Z, 64, 64, 64);
                    block.SetAll(true);
                    _streams.Add(key, Tuple.Create(block,false));
                }
                
                int dense = br.ReadInt32();
                for (int i=0; i<dense; i++)
                {
                    int key = br.ReadInt32();

                    Vector3s pos = Vector3s.FromIntKey64(key);

                    // A 64x64x64 block has 262144 bits, which is 4096 ulongs. This matches the
                    // fixed word count written by Compress.
                    ulong[] bits = new ulong[4096];

                    // Read the values of the block
                    for (int j=0; j<bits.Length; j++)
                    {
                        bits [j] = br.ReadUInt64();
                    }
                    var block = new BitStream((int)pos.X, (int)pos.Y, (int)pos.Z, 64, 64, 64, bits);
                    _streams.Add(key, Tuple.Create(block,false));
                }
            }
        }
        #endregion

        #region Iindexer<Vector3s,bool>
        /// <summary>
        /// Returns or sets the bit at the given position.
        /// </summary>
        /// <param name="position">Position of the bit.</param>
        public bool this[Vector3s position]
        {
            get
            {
                // The key selects the block and IntIndex64 the bit inside it. A point with no
                // block reads as false.
                int key = position.IntKey64();
                BitStream bits;
                if (TryGetReadable(key, out bits))
                {
                    int xyz = position.IntIndex64();
                    return bits[xyz];
                }

                return false;
            }
            set
            {
                int key = position.IntKey64();
                BitStream bits;
                // Setting true creates the block on demand. Setting false on a missing block does
                // nothing, because the bit is already false.
                if (TryGetWriteable(key, out bits, value))
                {
                    int xyz = position.IntIndex64();
                    bits[xyz] = value;
                }
            }
        }


        /// <summary>
        /// Returns or sets the bit at the given position.
        /// </summary>
        /// <param name="x">Position of the bit.</param>
        /// <param name="y">Position of the bit.</param>
        /// <param name="z">Position of the bit.</param>
        public bool this[short x, short y, short z]
        {
            get
            {
                int key = Vector3s.IntKey64(x, y, z);
                BitStream bits;
                if (TryGetReadable(key, out bits))
                {
                    int xyz = Vector3s.IntIndex64(x, y, z);
                    return bits[xyz];
                }

                return false;
            }
            set
            {
                int key = Vector3s.IntKey64(x, y, z);
                // Only true values are applied. Assigning false through this indexer never clears
                // a bit.
                if (value)
                {
                    BitStream bits;
                    if (TryGetWriteable(key, out bits))
                    {
                        // Stores the stream back with its shared flag cleared.
                        var t = Tuple.Create(bits,false);
                        _streams[key] = t;
                    }
                    int xyz = Vector3s.IntIndex64(x, y, z);
                    bits[xyz] = true;
                }
            }
        }

        /// <summary>
        /// Return a faster indexer that will hold onto the previous memory block.
        /// </summary>
        public IIndexer<Vector3s,bool> GetFastNeighborIndexer(Vector3s v)
        {
            // Near a block edge, neighbor lookups could cross into another block, so the general
            // indexer is returned instead.
            if (v.OnEdge64())
            {
                return this;
            }
            else
            {
                int key = v.IntKey64();
                BitStream block;
                FastIndexer indexer;

                // TryGetWriteable creates the block when it is missing and unshares it when it is
                // shared. A fresh indexer then replaces any cached one that may point at an older,
                // shared stream.
                if (TryGetWriteable(key, out block))
                {
                    _streams[key] = Tuple.Create(block,false);
                    indexer = new FastIndexer(block);
                    _fastIndexerCache[key] = indexer;
                }
                else if (!_fastIndexerCache.TryGetValue(key, out indexer))
                {
                    indexer = new FastIndexer(block);
                    _fastIndexerCache[key] = indexer;
                }

                return indexer;
            }
        }

        /// <summary>
        /// Return a faster indexer that will hold onto the previous memory block.
        /// </summary>
        public IIndexer<Vector3s,bool> GetFastNeighborIndexer(Vector3s v, int step)
        {
            // The step sets how far from the edge the neighbor lookups may reach while staying
            // inside one block.
            if (v.OnEdge64(step))
            {
                return this;
            }
            else
            {
                int key = v.IntKey64();
                BitStream block;
                FastIndexer indexer;

                // A read-only lookup is used here, so a block shared with a copy is wrapped
                // without being unshared, and writes through the indexer also reach the copy.
                if (!TryGetReadable(key, out block))
                {
                    block = CreateBitStream(v);
                    var t = Tuple.Create(block,false);
                    _streams[key] = t;
                    indexer = new FastIndexer(block);
                    _fastIndexerCache[key] = indexer;
                }
                else if (!_fastIndexerCache.TryGetValue(key, out indexer))
                {
                    indexer = new FastIndexer(block);
                    _fastIndexerCache[key] = indexer;
                }

                return indexer;
            }
        }
        #endregion

        #region IPixelSource
        public PixelRegion PixelRegion
        {
            // Covers the full range of a short on every axis, the coordinate type used for voxels.
            get { return new PixelRegion( -32768, -32768, -32768,
                                           32767, 32767, 32767, new PixelInfo(PixelType.Bit)); }
        }

        public void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            // The int coordinates are cast to short, so values outside the short range wrap.
            float v = this[(short)x, (short)y, (short)z] ? 1f : 0f;
            PixelValue.SetFloat(v, v, v, v, out pv);
        }

        public void GetPixelValue(int x, int y, out PixelValue pv)
        {
            float v = this[(short)x, (short)y, 0] ? 1f : 0f;
            PixelValue.SetFloat(v, v, v, v, out pv);
        }

        /// <summary>
        /// Iterate over all the bits in the BitStreamSystem.
        /// </summary>
        public void Fill(IPixelDestination destination)
        {
            foreach (var block in _streams.Values)
            {
                block.Item1.Fill(destination);
            }
        }

        public void Fill(IPixelDestination destination, int bitPosition)
        {
            foreach (var block in _streams.Values)
            {
                block.Item1.Fill(destination, bitPosition);
            }
        }
        #endregion

        /// <summary>
        /// Iterates over all set bits in the BitStreamSystem.
        /// </summary>
        public IEnumerable<Vector3s> GetBits()
        {
            foreach (var block in _streams)
            {
                var pos = Vector3s.FromIntKey64(block.Key);
                foreach (var xyz in block.Value.Item1.GetBits())
                {
                    // Block origin plus offset inside the block gives the world position.
                    yield return pos + xyz;
                }
            }
        }

        /// <summary>
        ///  Return an enumerable of all the BitStreams in this BitStreamSystem.
        /// </summary>
        public IEnumerable<BitStream> GetBitStreams()
        {
            foreach (var value in _streams.Values)
            {
                yield return value.Item1;
            }
        }

        /// <summary>
        /// Returns the minimum of the extents on the Bit System.
        /// </summary>
        public Vector3s Min
        {
            get
            {
                // Starts at MaxValue, so an empty system returns MaxValue. The result is the
                // smallest block origin, not the smallest set bit.
                Vector3s v = Vector3s.MaxValue;

                foreach (var i in this._streams.Keys)
                {
                    Vector3s block = Vector3s.FromIntKey64(i);
                    v = Vector3s.Min(v, block);
                }
                
                return v;
            }
        }

        /// <summary>
        /// Returns the maximum of the extents on the Bit System.
        /// </summary>
        public Vector3s Max
        {
            get
            {
                Vector3s v = Vector3s.MinValue;

                foreach (var i in this._streams.Keys)
                {
                    Vector3s block = Vector3s.FromIntKey64(i);
                    v = Vector3s.Max(v, block);
                }

                // Moves from the largest block origin to its far corner. An empty system starts
                // from MinValue plus 63.
                v.X += 63;
                v.Y += 63;
                v.Z += 63;
                                
                return v;
            }
        }

        /// <summary>
        /// Returns the rows of bits from the origin up to the maximum extents.
        /// </summary>
        public IEnumerable<BitRow> GetRows()
        {
            Vector3s max = Max;
            // Rows are taken from a stream that starts at the origin, so bits at negative
            // coordinates are not included.
            return ConvertToBitStream(new Region3i(max.X + 1, max.Y + 1, max.Z + 1)).GetRows();
        }


        /// <summary>
        /// Clears all bits in the _streams.
        /// </summary>
        public void ClearBits()
        {
            // Cleared blocks are dropped, not returned to the pool.
            _streams.Clear();
        }

        /// <summary>
        /// Totals the bits in the BitStreamSystem
        /// </summary>
        public int Count()
        {
            int total = 0;

            foreach (var value in _streams)
            {
                total += value.Value.Item1.Count();
            }

            return total;
        }


        IEnumerable<Block> GetBlocks()
        {
            foreach (var value in _streams)
            {
                yield return new Block(Vector3s.FromIntKey64(value.Key), value.Value.Item1);
            }
        }

        /// <summary>
        /// Find the centroid of this BitStreamSystem.
        /// 
        /// Adds all the X, Y, and Z locations of the bits and divides by the number of bits.
        /// </summary>
        public Vector3 Avg()
        {
            // The Y and Z sums come straight from SumY and SumZ. X comes from a copy transposed in
            // XY, whose SumY then gives the X sum. Each block's origin times its count is added,
            // so the result is in world coordinates.
            ulong x = 0, y = 0, z = 0, total = 0;
            BitStream temp = new BitStream(64,64,64);

            foreach (var block in GetBlocks())
            {
                int count = block.Value.Count();
                if (count > 0)
                {
                    total   += (ulong)count;
                    y       += (ulong)(count * block.Key.Y) + (ulong)block.Value.SumY();
                    // Cast to ulong, so negative block origins do not give a correct sum here.
                    z       += (ulong)(count * block.Key.Z + block.Value.SumZ());
                    temp.OverridePosition(block.Value.PixelRegion.X1, block.Value.PixelRegion.Y1, block.Value.PixelRegion.Z1);
                    temp.SetBits(block.Value);
                    temp.TransposeXY();
                    x += (ulong)(count * block.Key.X) + (ulong)temp.SumY();
                }
            }

            // An empty system has the zero centroid rather than dividing by zero.
            if (total == 0ul)
                return Vector3.Zero;

            return new Vector3((float)((double)x / (double)total), (float)((double)y / (double)total), (float)((double)z / (double)total));
        }

        /// <summary>
        /// Calculate the moments of inertia.
        /// </summary>
        public double[] InertiaTensor()
        {
            // r - rp
            Vector3 centroid = this.Avg();

            double xx = 0;
            double yy = 0;
            double zz = 0;
            double yz = 0;
            double xz = 0;
            double xy = 0;

            BitStream temp = new BitStream(64,64,64);

            foreach (var block in GetBlocks())
            {
                if (block.Value.Count() > 0)
                {
                    // Moves the centroid into the block's local frame, so Ixx and Iyz can work
                    // with offsets inside the block.
                    Vector3 d = centroid - (Vector3)block.Key;

                    // Do X first, so that we can transpose Y
                    xx += block.Value.Ixx(d.Y,d.Z);
                    yz += block.Value.Iyz(d.Y,d.Z);

                    temp.OverridePosition(block.Value.PixelRegion.X1, block.Value.PixelRegion.Y1, block.Value.PixelRegion.Z1);
                    temp.SetBits(block.Value);
                    temp.TransposeXY();
                    // After the XY transpose, Ixx on the copy measures about the original Y axis,
                    // so the arguments are given in X,Z order.
                    yy += temp.Ixx(d.X,d.Z);
                    xz += temp.Iyz(d.X,d.Z);

                    // Do Z last, so that we can revert transposing of X and Y.
                    temp.SetBits(block.Value);
                    temp.TransposeXZ();
                    zz += temp.Ixx(d.Y,d.X);
                    xy += temp.Iyz(d.Y,d.X);
                }
            }

            // Every tensor term is divided by the total bit count. An empty system returns six
            // zeros.
            int count = this.Count();
            if (count == 0)
                return new double[6];

            return new double[]
            {
                xx/count,
                yy/count,
                zz/count,
                xy/count,
                xz/count,
                yz/count
            };
        }

        /// <summary>
        /// Fins the variance of all the bits.
        /// </summary>
        /// <param name="avg">Average of all bits in the BitStreamSystem.</param>
        public Vector3 Variance(Vector3 avg)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            ulong total = 0;

            foreach (var block in _streams)
            {
                int count = block.Value.Item1.Count();
                if (count > 0)
                {
                    Vector3 offset = (Vector3)Vector3s.FromIntKey64(block.Key);

                    // Each block's variance is taken about the mean in its local frame and
                    // weighted by its bit count. For example, blocks with 10 and 30 bits and
                    // variances 2 and 6 give (20+180)/40 = 5.
                    var var = block.Value.Item1.Variance(avg - offset);
                    
                    x += count * var.X;
                    y += count * var.Y;
                    z += count * var.Z;

                    total += (ulong)count;
                }
            }

            if (total == 0ul)
                return Vector3.Zero;

            return new Vector3((float)(x/total), (float)(y/total), (float)(z/total));
        }

        /// <summary>
        /// Find the bits that are the same in both BitStreamSystems.
        /// </summary>
        public int CountIntersection(BitStreamSystem other)
        {
            int count = 0;
            foreach (var other_pair in other._streams)
            {
                BitStream stream;
                if (TryGetReadable(other_pair.Key, out stream))
                {
                    // Count the bits set in both streams
                    count += stream.Bits.Zip(other_pair.Value.Item1.Bits, (l1,l2)=> Util.CountBits(l1 & l2)).Sum();
                }
            }

            return count;
        }

        /// <summary>
        /// Create a copy of this BitStreamSystem and marks all leafs as clones.
        /// 
        /// Use this before iterating over the leafs to ensure that we never
        /// see the leafs changing while enumerating.
        /// </summary>
        public BitStreamSystem Copy()
        {
            BitStreamSystem copy = new BitStreamSystem();
            // ToArray is needed because the loop replaces dictionary entries during enumeration.
            foreach (int key in _streams.Keys.ToArray())
            {
                // Both this system and the copy are flagged as shared. Whichever writes first
                // duplicates the stream, leaving the other unchanged.
                _streams[key] = Tuple.Create(_streams[key].Item1, true);
                copy._streams.Add(key, Tuple.Create(_streams[key].Item1, true));
            }

            return copy;
        }

        /// <summary>
        /// Test to see if this instance shares the same BitStreams as the other BitStreamSystem.
        /// </summary>
        public bool TestBits(BitStreamSystem original)
        {
            // Indexing this._streams throws when this system lacks a key that the original has.
            foreach (int key in original._streams.Keys.ToArray())
            {
                if (!ReferenceEquals(original._streams[key].Item1, this._streams[key].Item1))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the <see cref="BitStream"/> at the given index location, or provides null if there isn't one yet.
        /// </summary>
        protected bool TryGetReadable(int key, out BitStream stream)
        {
            Tuple<BitStream,bool> block;
            if (_streams.TryGetValue(key, out block))
            {
                stream = block.Item1;
                return true;
            }
            else
            {
                stream = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the <see cref="BitStream"/> at the given index location, or creates one if one doesn't
        /// exist, and it has been specificied via createIfNotFound.
        /// 
        /// createIFNotFound = false causes null can be returned.
        /// </summary>
        protected bool TryGetWriteable(int key, out BitStream stream, bool createIfNotFound = true)
        {
            Tuple<BitStream,bool> block;
            if (!_streams.TryGetValue(key, out block))
            {
                if (!createIfNotFound)
                {
                    stream = null;
                    return false;
                }
                Vector3s pos = Vector3s.FromIntKey64(key);
                block = Tuple.Create(CreateBitStream(pos),false);
                _streams[key] = block;
                stream = block.Item1;
                return true;
            }
            else
            {
                // A shared stream is copied and the entry is replaced, so writes never reach
                // another system that holds the same stream.
                if (block.Item2)
                {
                    block = Tuple.Create(block.Item1.Copy(),false);
                    _streams[key] = block;
                    stream = block.Item1;
                    return true;
                }
                else
                {
                    stream = block.Item1;
                    return true;
                }
            }
        }

        protected BitStream GetReadable(int key)
        {
            Tuple<BitStream,bool> block;
            if (_streams.TryGetValue(key, out block))
            {
                return block.Item1;
            }
            else
            {
                return null;
            }
        }

        protected BitStream GetWriteable(int key, bool createIfNotFound = true)
        {
            Tuple<BitStream,bool> block;
            if (!_streams.TryGetValue(key, out block))
            {
                if (!createIfNotFound)
                {
                    return null;
                }
                Vector3s pos = Vector3s.FromIntKey64(key);
                block = Tuple.Create(CreateBitStream(pos),false);
                _streams[key] = block;
            }
            else
            {
                if (block.Item2)
                {
                    block = Tuple.Create(block.Item1.Copy(),false);
                    _streams[key] = block;
                }
            }

            return block.Item1;
        }

        IBitStream IBitStream.Copy() { return Copy(); }

        /// <summary>
        /// Set a range of bits beginning at the given address in consecutive order either upto to the end of the Block.
        /// </summary>
        public void SetRange(Vector3s start, int length)
        {
            while (length > 0)
            {
                int key = start.IntKey64();
                Vector3s vkey = start.VectorIndex64();

                BitStream stream;
                if(TryGetWriteable(key, out stream))
                {
                    _streams[key] = Tuple.Create(stream,false);
                }

                // Writes at most up to the end of the current block's X row, then continues in the
                // next block. For example, X offset 60 with length 10 sets 4 bits here and 6 bits
                // in the next block.
                int temp = Math.Min(length, 64 - vkey.X);
                stream.SetRange(start, temp);
                start.X += (short)temp;
                length -= temp;
            }
        }

        /// <summary>
        /// Determines if any bits in this BitStreamSystem are set in the row provided.
        /// </summary>
        public bool AnyInRow(int y, int z)
        {
            // Only the block-aligned Y and Z of the row are used to pick candidate blocks.
            var row = Vector3s.VectorKey64(0, (short)y, (short)z);
            foreach (var item in _streams)
            {
                var key = Vector3s.FromIntKey64(item.Key);
                if (key.Y == row.Y && key.Z == row.Z && item.Value.Item1.AnyInRow(y,z))
                    return true;
            }
            return false;
        }

        #region Bitwise Operations - Whole
        /// <summary>
        /// Perform a bitwise and with this BitStreamSystem.
        /// </summary>
        public void AndBits(BitStream other)
        {
            foreach (int key in this._streams.Keys.ToArray())
            {
                BitStream block;
                if (TryGetWriteable(key, out block))
                {
                    block.AndBits(other);
                }
            }
        }

        /// <summary>
        /// Perform a bitwise and with this BitStreamSystem.
        /// </summary>
        public void AndBits(BitStreamSystem other)
        {
            // ToArray takes a snapshot, so the other system can be this same instance.
            foreach (var item in other._streams.ToArray())
            {
                BitStream block;
                if (TryGetWriteable(item.Key, out block, false))
                {
                    block.AndBits(item.Value.Item1);
                }
            }

            // Blocks that have no counterpart in the other system would AND to empty, so they are
            // removed outright.
            foreach (int key in this._streams.Keys.Where(k=>!other._streams.ContainsKey(k)).ToArray())
            {
                _streams.Remove(key);
            }
        }

        /// <summary>
        /// Perform a bitwise and not with this BitStreamSystem.
        /// 
        /// Return all bits in this BitStreamSystem that are not in the other BitStreamSystem.
        /// </summary>
        public void AndNotBits(BitStreamSystem other)
        {
            foreach (int key in this._streams.Keys.ToArray())
            {
                BitStream o;
                BitStream t;
                // Only blocks present in both systems change. Blocks missing in the other system
                // keep all their bits.
                if (other.TryGetReadable(key, out o) && TryGetWriteable(key, out t, false))
                {
                    t.AndNotBits(o);
                }
            }
        }

        /// <summary>
        /// Perform a bitwise or with this BitStreamSystem.
        /// </summary>
        public void OrBits(BitStream other)
        {
            foreach (var key in GetOverlappingKeys(other))
            {
                BitStream block;
                int intKey = key.IntKey64();
                if (TryGetWriteable(intKey, out block, true))
                {
                    block.OrBits(other);
                }
            }
        }

        /// <summary>
        /// Perform a bitwise or with this BitStreamSystem.
        /// </summary>
        public void OrBits(BitStreamSystem other)
        {
            foreach (var item in other._streams.ToArray())
            {
                BitStream block;
                BitStream other_stream = item.Value.Item1;
                if (TryGetWriteable(item.Key, out block, false))
                {
                    block.OrBits(other_stream);
                }
                else
                {
                    // The other system's block is copied rather than shared, so later writes here
                    // cannot change it.
                    _streams[item.Key] = Tuple.Create(other_stream.Copy(),false);
                }
            }
        }

        /// <summary>
        /// Perform a bitwise XOR with this BitStreamSystem.
        /// </summary>
        public void XOrBits(BitStream other)
        {
            foreach (var key in GetOverlappingKeys(other))
            {
                BitStream block;
                int intKey = key.IntKey64();
                // Blocks missing here are created empty so that XOR can leave the other stream's
                // bits set in them.
                if (!TryGetWriteable(intKey, out block, false))
                {
                    block = CreateBitStream(key);
                    _streams[intKey] = Tuple.Create(block,false);
                }
                block.XOrBits(other);
            }
        }

        /// <summary>
        /// Perform a bitwise XOR with this BitStreamSystem.
        /// </summary>
        public void XOrBits(BitStreamSystem other)
        {
            foreach (var item in other._streams.ToArray())
            {
                BitStream block;
                if (TryGetWriteable(item.Key, out block, true))
                {
                    block.XOrBits(item.Value.Item1);
                }
            }
        }

        /// <summary>
        /// Expand the neighborhood retaining all original bits.
        /// 
        /// Creates a new BitBlockSystem.
        /// </summary>
        public BitStreamSystem Dilate(int radius, Region3i bounds)
        {
            // Morphology runs on one dense stream limited to the bounds. Bits outside the bounds
            // are lost in the returned system.
            var stream = ConvertToBitStream(bounds);
            stream.Dilate(radius);
            return ConvertFromBitStream(stream);
        }

        /// <summary>
        /// Shrink the neighborhood retaining all original bits.
        /// 
        /// Creates a new BitBlockSystem.
        /// </summary>
        public BitStreamSystem Erode(int radius, Region3i bounds)
        {
            var stream = ConvertToBitStream(bounds);
            stream.Erode(radius);
            return ConvertFromBitStream(stream);
        }

        /// <summary>
        /// Remove disjointed sections.
        /// 
        /// Creates a new BitBlockSystem.
        /// </summary>
        public BitStreamSystem MedianFilter(int radius, Region3i bounds)
        {
            var stream = ConvertToBitStream(bounds);
            stream.MedianFilter(radius);
            return ConvertFromBitStream(stream);
        }

        /// <summary>
        /// Invert all bits in the affected _streams.
        /// </summary>
        public void InvertBits(Region3i region)
        {
            foreach (var key in GetOverlappingKeys(region))
            {
                BitStream block;
                if (TryGetWriteable(key.IntKey64(), out block, true))
                {
                    // Inverts whole 64-cubes that touch the region, not just the region itself. A
                    // block with no bits becomes fully set.
                    block.InvertAll();
                }
            }
        }

        /// <summary>
        /// Sets all the bits in the given BitStream in this BitStreamSystem.
        /// </summary>
        /// <param name="other">BitStream to set with.</param>
        public void SetBits(BitStream other)
        {
            foreach (var key in GetOverlappingKeys(other))
            {
                BitStream block;
                int intKey = key.IntKey64();
                if (!TryGetWriteable(intKey, out block, false))
                {
                    block = CreateBitStream(key);
                    _streams[intKey] = Tuple.Create(block,false);
                }
                block.SetBits(other);
            }
        }

        /// <summary>
        /// Test to see if all the bits in the BitStreamSystem are the same as the given BitStream.
        /// </summary>
        /// <param name="other">Other BitStream to test.</param>
        public bool EqualBits(BitStream other)
        {
            foreach (var key in GetOverlappingKeys(other))
            {
                int intKey = key.IntKey64();
                BitStream block;
                if (!TryGetWriteable(intKey, out block, false))
                {
                    // A missing block is compared as empty. It is created but not stored.
                    block = CreateBitStream(key);
                }
                if (!block.EqualBits(other))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Test if all the bits in this BitStreamSystem are equal to the other BitStreamSystem.
        /// </summary>
        public bool EqualBits(BitStreamSystem other)
        {
            foreach (var item in other._streams)
            {
                BitStream stream;
                if(TryGetReadable(item.Key, out stream))
                {
                    if (!stream.EqualBits(item.Value.Item1))
                        return false;
                }
                // This stream never existed locally.
                else
                {
                    if (item.Value.Item1.Count() > 0)
                        return false;
                }
            }

            // Blocks only this system holds must be empty for the two systems to be equal.
            foreach (var item in this._streams.Keys.Where(e=>!other._streams.ContainsKey(e)))
            {
                // Streams were added
                if (_streams[item].Item1.Count() > 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Transposes XZ then sets the position correctly, only transposes chunks.
        /// This behavior is incompatible with BitStream, which transposes bits only.
        /// 
        /// Causes an enumeration over all chunks.
        /// </summary>
        public void TransposeXZ()
        {
            var temp = new Dictionary<int, Tuple<BitStream,bool>>();
            foreach (int key in _streams.Keys.ToArray())
            {
                BitStream stream;
                TryGetWriteable(key, out stream, true);
                Vector3s pos = Vector3s.FromIntKey64(key);
                // Swaps the block origin along with the bits inside the block, so the chunk lands
                // at its mirrored position.
                pos = new Vector3s(pos.Z, pos.Y, pos.X);
                stream.TransposeXZ();
                stream.OverridePosition(pos.X, pos.Y, pos.Z);
                temp.Add(pos.IntKey64(), Tuple.Create(stream, false));
            }
            // Swapped keys can collide with keys not yet moved, so the result is built in a new
            // dictionary.
            _streams = temp;
        }

        /// <summary>
        /// Transposes YZ then sets the position correctly, only transposes chunks.
        /// This behavior is incompatible with BitStream, which transposes bits only.
        /// 
        /// Causes an enumeration over all chunks.
        /// </summary>
        public void TransposeYZ()
        {
            var temp = new Dictionary<int, Tuple<BitStream,bool>>();
            foreach (int key in _streams.Keys.ToArray())
            {
                BitStream stream;
                TryGetWriteable(key, out stream, true);
                Vector3s pos = Vector3s.FromIntKey64(key);
                pos = new Vector3s(pos.X, pos.Z, pos.Y);
                stream.TransposeYZ();
                stream.OverridePosition(pos.X, pos.Y, pos.Z);
                temp.Add(pos.IntKey64(), Tuple.Create(stream, false));
            }
            _streams = temp;
        }
        #endregion

        #region Adapt
        /// <summary>
        /// Get the number of bytes in memory.
        /// </summary>
        public long MemoryUsage { get { return ((_pool.Count + _streams.Count) * 64 * 64 * 8); } }

        string DebuggerDisplay
        {
            get { return string.Format("BitStreamSystem blocks: {0} memory: {1}", _streams.Count, Util.FormatMemory(MemoryUsage)); }
        }

        string FormattedMemoryUsage
        {
            get { return Util.FormatMemory(MemoryUsage); }
        }
        #endregion

        /// <summary>
        /// Set the all bits in this BitStreamSystem to the given BitStream.
        /// This will completely overrwrite the BitStream.
        /// </summary>
        /// <param name="other">BitStream to copy BitBlocks to.</param>
        public void SetToBitStream(BitStream other)
        {
            // Everything in the target is cleared first. Bits of this system outside the target's
            // extent are dropped.
            other.ClearAll();
            foreach (var block in _streams.Values)
            {
                other.SetBits(block.Item1);
            }
        }

        /// <summary>
        /// Returns the bits that overlap the given region as a BitStream.
        /// </summary>
        public BitStream ConvertToBitStream(Region3i region)
        {
            var stream = new BitStream(region.X1, region.Y1, region.Z1, region.Width, region.Height, region.Depth);
            foreach (var block in _streams.Values)
            {
                stream.SetBits(block.Item1);
            }
            return stream;
        }


        /// <summary>
        /// Returns the bits of the given BitStream as a new BitStreamSystem.
        /// </summary>
        public static BitStreamSystem ConvertFromBitStream(BitStream bits)
        {
            var system = new BitStreamSystem();
            foreach (var key in GetOverlappingKeys(bits))
            {
                var block = Tuple.Create(system.CreateBitStream(key),false);
                block.Item1.SetBits(bits);
                // Only non-empty blocks are kept, so the result holds no empty blocks.
                if (!block.Item1.IsEmpty())
                {
                    system._streams.Add(key.IntKey64(), block);
                }
            }
            return system;
        }

        /// <summary>
        /// Get a new BitStream.
        /// </summary>
        protected BitStream CreateBitStream(Vector3s position)
        {
            // Rounds the position down to its block origin before the stream is placed there.
            var key = position.VectorKey64();
            if (_pool.Count > 0)
            {
                // Pooled streams are repositioned but not cleared here, so any bits they still
                // hold carry over into the new block.
                var block = _pool.Dequeue();
                block.OverridePosition(key.X, key.Y, key.Z);
                return block;
            }
            else
            {
                return new BitStream((int)key.X, (int)key.Y, (int)key.Z, 64, 64, 64);
            }
        }

        /// <summary>
        /// Get an enumeration of the keys that may have an intersection with the given other BitStream.
        /// </summary>
        protected static IEnumerable<Vector3s> GetOverlappingKeys(BitStream other)
        {
            return GetOverlappingKeys(other.PixelRegion.Bounds);
        }

        /// <summary>
        /// Get an enumeration of the keys that may have an intersection with the region.
        /// </summary>
        protected static IEnumerable<Vector3s> GetOverlappingKeys(Region3i region)
        {
            // The shift by 6 is a floor division by 64, also for negative values. The upper bound
            // is exclusive, hence the -1. For example, X from 10 to 130 covers blocks 0, 64 and
            // 128.
            for (int z = region.Z1 >> 6; z <= (region.Z2 - 1) >> 6; z++)
                for (int y = region.Y1 >> 6; y <= (region.Y2 - 1) >> 6; y++)
                    for (int x = region.X1 >> 6; x <= (region.X2 - 1) >> 6; x++)
                        yield return new Vector3s( (short)(x << 6), (short)(y << 6), (short)(z << 6) );
        }
    }
}
