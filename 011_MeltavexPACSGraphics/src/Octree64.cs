/*
 * Converts a 64×64×64 voxel bit volume to and from a compact byte stream using a seven-level
 * pyramid of BitStreams, where level i is 2^i cells per side. Encode builds the pyramid bottom-up
 * with MergeBlock twice, once marking nodes whose voxels are all set and once marking nodes whose
 * voxels are all clear. ProcessNode then walks from the root, writing through BitWriter. Decode
 * reverses this: ProcessNodeRead restores the all-set marks and the raw 2×2×2 leaves, and
 * UnmergeBlock pushes each mark down to level 6. Both sides must use the same bit codes and child
 * order.
 */
using System;
using System.IO;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A very simple implementation of an Octree for 64 ^3 voxel space. 
    /// Since most 3D bitfields are sparce, a simple eight-way tree contains quite a bit of information that would never be used.
    /// This class avoids that by:
    /// 1. Not bothering to store any subdivisions for uniform parent nodes 
    /// 2. Storing the 8 raw bits of a 2x2x2 block at the lowest level instead of subdividing further
    /// </summary>
    public static class Octree64
    {
        /// <summary>
        /// The last byte is zero-padded. An all-clear volume encodes as the single byte 0x00, and
        /// an all-set one as 0x02 (bits 0 then 1, least significant first).
        /// </summary>
        public static byte[] Encode(BitStream bits)
        {
            var fullBits = new BitStream[7];
            var halfBits = new BitStream[7];
            for (var i = 6; i >= 0; i--)
            {
                if (i == 6)
                {
                    halfBits[i] = bits;
                    // InvertAll is applied to bits.Copy() rather than to bits, so halfBits[6]
                    // holds the input as given and fullBits[6] has a bit set for each clear voxel.
                    fullBits[i] = bits.Copy();
                    fullBits[i].InvertAll();
                }
                else
                {
                    // Each parent cell is set only when all eight child cells are set, so
                    // halfBits[i] marks all-set nodes and fullBits[i] marks all-clear ones. Parent
                    // row (y, z) comes from child rows 2y..2y+1 and 2z..2z+1.
                    int size = (1 << i);

                    fullBits[i] = new BitStream(0, 0, 0, size, size, size);
                    halfBits[i] = new BitStream(0, 0, 0, size, size, size);

                    for (int y = 0; y < size; y++)
                    {
                        for (int z = 0; z < size; z++)
                        {
                            ulong block = MergeBlock(fullBits[i + 1], y * 2, z * 2);
                            fullBits[i].SetBlock(block, 0, y, z);

                            block = MergeBlock(halfBits[i + 1], y * 2, z * 2);
                            halfBits[i].SetBlock(block, 0, y, z);
                        }
                    }
                }
            }




            using (var memStream = new MemoryStream())
            {
                using (var writer = new BitWriter(memStream))
                {
                    ProcessNode(halfBits, fullBits, 0, Vector3s.Zero, writer);
                    // Flush is needed here because ToArray is taken inside the using block, before
                    // Dispose would write the final partial byte.
                    writer.Flush();
                    return memStream.ToArray();
                }
            }
        }



        /// <summary>
        /// Levels 0 to 6 start empty and are set only where the stream says so. A buffer that ends
        /// before the tree is complete throws from BitReader.
        /// </summary>
        public static BitStream Decode(byte[] buffer)
        {
            var bits = new BitStream[7];

            for (int i = 0; i < 7; i++)
            {
                int size = (1 << i);
                bits[i] = new BitStream(0, 0, 0, size, size, size);
            }

            using (var memStream = new MemoryStream(buffer))
            {
                using (var reader = new BitReader(memStream))
                    ProcessNodeRead(bits, 0, Vector3s.Zero, reader);
            }

            // This pass must run from the coarsest level down. A mark placed at level i is spread
            // to level i+1 and then carried further on the next pass, until it reaches level 6.
            for (int i = 0; i < 6; i++)
            {
                int size = (1 << i);
                for (int y = 0; y < size; y++)
                {
                    for (int z = 0; z < size; z++)
                    {
                        UnmergeBlock(bits[i].GetBlock(0, y, z), bits[i + 1], y * 2, z * 2);
                    }
                }
            }



            return bits[6];
        }



        /// <summary>Enters a node and encodes it</summary>
        static void ProcessNode(BitStream[] half, BitStream[] full, int currentLevel, Vector3s pos, BitWriter writer)
        {
            // Codes: 00 means every voxel under the node is clear, and 01 means every voxel is
            // set. A leading 1 means the node is mixed and is followed by its eight children or,
            // at level 5, by eight raw voxel bits.
            if (full[currentLevel][pos])
            {
                writer.Write(false);
                writer.Write(false);
            }
            else if (half[currentLevel][pos])
            {
                writer.Write(false);
                writer.Write(true);
            }
            else if (currentLevel == 5)
            {
                //Write the last 8 bits of the node
                BitStream bits = half[6];
                // This is the linear index of the node's lowest corner voxel, with x fastest, y in
                // steps of 64 and z in steps of 4096. For pos (1, 2, 3) it is 3·8192 + 2·128 + 2 =
                // 24834, voxel (2, 4, 6).
                int bitStart = pos.Z * (64 * 64) * 2 + pos.Y * 64 * 2 + pos.X * 2;

                //Write the bits 
                writer.Write(true);
                writer.Write(bits[bitStart + 0]);
                writer.Write(bits[bitStart + 1]);
                writer.Write(bits[bitStart + 64]);
                writer.Write(bits[bitStart + 65]);
                writer.Write(bits[bitStart + (64 * 64)]);
                writer.Write(bits[bitStart + (64 * 64) + 1]);
                writer.Write(bits[bitStart + (64 * 64) + 64]);
                writer.Write(bits[bitStart + (64 * 64) + 65]);
            }
            else
            {
                currentLevel++;
                pos = 2 * pos;

                // Children are visited with x fastest, then y, then z, and ProcessNodeRead must
                // read them in this same order.
                writer.Write(true);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(0, 0, 0), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(1, 0, 0), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(0, 1, 0), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(1, 1, 0), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(0, 0, 1), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(1, 0, 1), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(0, 1, 1), writer);
                ProcessNode(half, full, currentLevel, pos + new Vector3s(1, 1, 1), writer);
            }
        }



        /// <summary>
        /// A leading 0 is a uniform leaf whose next bit marks it set. An all-clear leaf changes
        /// nothing because the arrays start empty. Raw level-5 voxels go straight into bits[6].
        /// </summary>
        static void ProcessNodeRead(BitStream[] bits, int currentLevel, Vector3s pos, BitReader reader)
        {
            //Check if this a leaf or an internal node
            //If it's a leaf the next bit says if it's empty or set
            if (!reader.Read())
            {
                if (reader.Read())
                    bits[currentLevel][pos] = true;
            }
            else if (currentLevel == 5)
            {
                //Read the last 8 bits of the node
                BitStream newBits = bits[6];
                int bitStart = pos.Z * (64 * 64) * 2 + pos.Y * 64 * 2 + pos.X * 2;


                if (reader.Read())
                    newBits[bitStart] = true;
                if (reader.Read())
                    newBits[bitStart + 1] = true;
                if (reader.Read())
                    newBits[bitStart + 64] = true;
                if (reader.Read())
                    newBits[bitStart + 65] = true;

                if (reader.Read())
                    newBits[bitStart + (64 * 64)] = true;
                if (reader.Read())
                    newBits[bitStart + (64 * 64) + 1] = true;
                if (reader.Read())
                    newBits[bitStart + (64 * 64) + 64] = true;
                if (reader.Read())
                    newBits[bitStart + (64 * 64) + 65] = true;
            }
            else
            {
                currentLevel++;
                pos = 2 * pos;

                //Process the 8 children
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(0, 0, 0), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(1, 0, 0), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(0, 1, 0), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(1, 1, 0), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(0, 0, 1), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(1, 0, 1), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(0, 1, 1), reader);
                ProcessNodeRead(bits, currentLevel, pos + new Vector3s(1, 1, 1), reader);
            }
        }


        /// <summary>
        /// Counts the set level-6 cells in full under pos. A set node stands for 8^(6 −
        /// currentLevel) cells, e.g. 64 at level 4, and a node marked in half adds nothing. Note
        /// that full comes before half here, the reverse of ProcessNode.
        /// </summary>
        static int ProcessNodeLength(BitStream[] full, BitStream[] half, int currentLevel, Vector3s pos)
        {
            int length = 0;
            if (currentLevel == 6)
            {
                if (full[6][pos])
                    length++;
            }
            else if (full[currentLevel][pos])
                length += (int)Math.Pow(8, 6 - currentLevel);
            else if (half[currentLevel] != null && half[currentLevel][pos])
            {
            }
            else
            {
                currentLevel++;
                pos = 2 * pos;

                //Process the 8 children
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(0, 0, 0));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(1, 0, 0));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(0, 1, 0));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(1, 1, 0));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(0, 0, 1));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(1, 0, 1));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(0, 1, 1));
                length += ProcessNodeLength(full, half, currentLevel, pos + new Vector3s(1, 1, 1));
            }
            return length;
        }


        /// <summary>Merges a 2x2x2 block starting at row y, z </summary>
        static ulong MergeBlock(BitStream bits, int y, int z)
        {
            //and the bits together
            ulong block = bits.GetBlock(0, y, z) &
                              bits.GetBlock(0, y + 1, z) &
                              bits.GetBlock(0, y, z + 1) &
                              bits.GetBlock(0, y + 1, z + 1);


            // ANDing the four rows leaves x set only where all four rows have it. ANDing with the
            // right shift then keeps bit 2k only when both x = 2k and 2k + 1 are set. For example,
            // x 4 and 5 set keeps bit 4, but x 6 set with x 7 clear drops bit 6.
            block &= block >> 1;
            block &= 0x5555555555555555;

            return Util.CollapseBy2(block);
        }

        static void UnmergeBlock(ulong block, BitStream bits, int y, int z)
        {
            //Repeat each bit twice
            block = Util.ExpandBy2((uint)block);
            block |= block << 1;

            // OR is used instead of overwriting so that raw voxels and marks already in the child
            // rows stay set. The same row is applied to all four child rows.
            bits.OrBlock(block, 0, y, z);
            bits.OrBlock(block, 0, y + 1, z);
            bits.OrBlock(block, 0, y, z + 1);
            bits.OrBlock(block, 0, y + 1, z + 1);
        }




        class BitWriter : DisposableBase
        {
            byte CurrentByte;
            int BitCount = 0;

            Stream stream;

            public BitWriter(Stream stream)
            {
                this.stream = stream;
            }

            protected override void DisposeManaged()
            {
                base.DisposeManaged();
                Flush();
            }

            public void Flush()
            {
                // Pads with zero bits. When nothing is pending it writes nothing, so the Dispose
                // after an explicit Flush adds no byte.
                if (BitCount > 0)
                {
                    stream.WriteByte(CurrentByte);
                    BitCount = 0;
                    CurrentByte = 0;
                }
            }

            public void Write(bool setBit)
            {
                if (setBit)
                    CurrentByte |= (byte)(1 << BitCount);
                BitCount++;
                if (BitCount > 7)
                {
                    stream.WriteByte(CurrentByte);
                    BitCount = 0;
                    CurrentByte = 0;
                }
            }
        }


        class BitReader : DisposableBase
        {
            byte CurrentByte;
            /// <summary>
            /// Starting at 8 makes the first Read load a byte. Bits come out least significant
            /// first, matching BitWriter.
            /// </summary>
            int BitCount = 8;

            Stream stream;


            public BitReader(Stream stream)
            {
                this.stream = stream;
            }

            public bool Read()
            {
                if (BitCount > 7)
                {
                    int tempByte = stream.ReadByte();
                    // ReadByte returns -1 at end of stream, so a truncated buffer throws during
                    // Decode rather than returning a partial volume.
                    if (tempByte == -1)
                        throw new Exception("Attempt to read past end of Stream");
                    CurrentByte = (byte)tempByte;
                    BitCount = 0;
                }

                return (CurrentByte & (1 << BitCount++)) != 0;
            }

        }




    }
}
