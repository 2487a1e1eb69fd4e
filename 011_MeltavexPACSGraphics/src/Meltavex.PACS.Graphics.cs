/*
 * Represents points and offsets on an integer 3D grid with Vector3s, a compact vector of three
 * 16-bit components, along with a measurement value type and rendering parameter classes. Vector3s
 * converts to and from Vector3i and Vector3, wraps arithmetic results back into 16 bits, and
 * splits coordinates into 64-unit chunk keys and in-chunk indexes that can be packed into ints and
 * unpacked again. Its static neighbor tables feed neighbor enumeration, neighbor step encoding,
 * and the line and path sampling methods. MeasurementData holds a named value with units and flags
 * recording whether a value and a previous value were set. BlendingParams and DotParams push their
 * settings into an IParamSetter through ApplyParams, and DotParams can also draw itself as an
 * offset shadow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Components sit at byte offsets 0, 3 and 6, leaving one spare byte after X and one after Y
    /// inside the 8-byte size. This lets a whole vector be read as one ulong in GetNeighbors26,
    /// where X occupies bits 0-15, Y bits 24-39 and Z bits 48-63, and a carry out of one 16-bit
    /// component lands in a spare byte instead of the next component.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    [DebuggerDisplay("({X}, {Y}, {Z})")]
    public struct Vector3s : IEquatable<Vector3s>
    {
        /// <summary>
        /// The x-coordinate.
        /// </summary>
        [FieldOffset(0)]
        [XmlIgnore]
        public short X;

        /// <summary>
        /// The y-coordinate.
        /// </summary>
        [FieldOffset(3)]
        [XmlIgnore]
        public short Y;

        /// <summary>
        /// The z-coordinate.
        /// </summary>
        [FieldOffset(6)]
        [XmlIgnore]
        public short Z;

        /// <summary>
        /// The zero <see cref="Vector3s"/>.
        /// </summary>
        public static Vector3s Zero
        {
            get { return new Vector3s(); }
        }

        /// <summary>
        /// The minimum <see cref="Vector3s"/>.
        /// </summary>
        public static Vector3s MinValue
        {
            get { return new Vector3s(short.MinValue, short.MinValue, short.MinValue); }
        }

        /// <summary>
        /// The maximum <see cref="Vector3s"/>.
        /// </summary>
        public static Vector3s MaxValue
        {
            get { return new Vector3s(short.MaxValue, short.MaxValue, short.MaxValue); }
        }
        
        /// <summary>
        /// Creates a new <see cref="Vector3s"/> instance.
        /// </summary>
        /// <param name="x">The x component.</param>
        /// <param name="y">The y component.</param>
        /// <param name="z">The z component.</param>
        public Vector3s(short x, short y, short z)
        {
            X = x; Y = y; Z = z;
        }

        /// <summary>
        /// Each int is cast to short, so in an unchecked context values outside -32768..32767 keep
        /// only their low 16 bits, e.g. 40000 becomes -25536. The arithmetic operators below pass
        /// their int results through this constructor and wrap the same way.
        /// </summary>
        public Vector3s(int x, int y, int z)
        {
            X = (short)x; Y = (short)y; Z = (short)z;
        }

        /// <summary>
        /// X, Y and Z are marked XmlIgnore, so XML serialization stores the vector only through
        /// this "xyz" attribute, formatted and parsed by Util.
        /// </summary>
        [XmlAttribute("xyz")]
        public string SerializedValue
        {
            get { return Util.IntsToString(new int[] { X, Y, Z }); }
            // The setter reads the first three parsed ints and narrows each to short, so the
            // string must yield at least three values.
            set { var v = Util.StringToInts(value); X = (short)v[0]; Y = (short)v[1]; Z = (short)v[2]; }
        }

        public bool Equals(Vector3s other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            // Boxed values of any other type, including Vector3i, compare unequal.
            return obj is Vector3s && Equals((Vector3s)obj);
        }

        public static bool operator ==(Vector3s a, Vector3s b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3s a, Vector3s b)
        {
            return a.X != b.X || a.Y != b.Y || a.Z != b.Z;
        }

        public override int GetHashCode()
        {
            // Y is shifted by 10 bits and Z by 20 before the XOR, so equal components on different
            // axes don't cancel, e.g. (1,1,0) hashes to 1 ^ 1024 = 1025 rather than 0. Negative
            // components are sign-extended to int, so their high bits overlap the other shifted
            // components.
            return X ^ (Y << 10) ^ (Z << 20);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", X, Y, Z);
        }

        public static explicit operator Vector3i(Vector3s v)
        {
            return new Vector3i(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Narrowing keeps only the low 16 bits of each int component in an unchecked context.
        /// </summary>
        public static explicit operator Vector3s(Vector3i v)
        {
            return new Vector3s((short)v.X, (short)v.Y, (short)v.Z);
        }

        public static implicit operator Vector3(Vector3s v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static explicit operator Vector3s(Vector3 v)
        {
            // The cast truncates fractions toward zero, e.g. -1.7 gives -1; Floor, Ceiling and
            // Round below offer other rounding.
            return new Vector3s((short)v.X, (short)v.Y, (short)v.Z);
        }

        public static Vector3s operator +(Vector3s a, Vector3s b)
        {
            // The parameters are copies, so changing a in place and returning it leaves the
            // caller's vectors untouched; compound assignment on short wraps each sum to 16 bits.
            a.X += b.X; a.Y += b.Y; a.Z += b.Z;
            return a;
        }

        public static Vector3s operator -(Vector3s a, Vector3s b)
        {
            a.X -= b.X; a.Y -= b.Y; a.Z -= b.Z;
            return a;
        }

        public static Vector3s operator -(Vector3s v)
        {
            return new Vector3s(-v.X, -v.Y, -v.Z);
        }

        public static Vector3s operator *(Vector3s v, int i)
        {
            return new Vector3s(v.X * i, v.Y * i, v.Z * i);
        }

        public static Vector3s operator *(int i, Vector3s v)
        {
            return new Vector3s(v.X * i, v.Y * i, v.Z * i);
        }

        /// <summary>
        /// Component-wise product, not a dot or cross product; Dot gives the scalar form.
        /// </summary>
        public static Vector3s operator *(Vector3s a, Vector3s b)
        {
            return new Vector3s(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }
        
        /// <summary>
        /// Integer division truncates toward zero per component, e.g. (-7, 7, 0) / 2 gives (-3, 3,
        /// 0); a divisor of 0 throws DivideByZeroException.
        /// </summary>
        public static Vector3s operator /(Vector3s v, int i)
        {
            return new Vector3s(v.X / i, v.Y / i, v.Z / i);
        }

        /// <summary>
        /// The C# remainder takes the sign of the dividend, so (-5, 5, 0) % 3 is (-2, 2, 0);
        /// VectorIndex64 gives a non-negative remainder by 64.
        /// </summary>
        public static Vector3s operator %(Vector3s v, short s)
        {
            return new Vector3s(v.X % s, v.Y % s, v.Z % s);
        }

        public static Vector3s operator %(Vector3s a, Vector3s b)
        {
            return new Vector3s(a.X % b.X, a.Y % b.Y, a.Z % b.Z);
        }

        public bool IsZero()
        {
            return X == 0 && Y == 0 && Z == 0;
        }

        /// <summary>
        /// Per-component minimum, so the result can mix components of both inputs, e.g.
        /// Min((1,5,3),(4,2,3)) is (1,2,3).
        /// </summary>
        public static Vector3s Min(Vector3s a, Vector3s b)
        {
            a.X = (short)Math.Min(a.X, b.X);
            a.Y = (short)Math.Min(a.Y, b.Y);
            a.Z = (short)Math.Min(a.Z, b.Z);
            return a;
        }

        public static Vector3s Max(Vector3s a, Vector3s b)
        {
            a.X = (short)Math.Max(a.X, b.X);
            a.Y = (short)Math.Max(a.Y, b.Y);
            a.Z = (short)Math.Max(a.Z, b.Z);
            return a;
        }

        public int LargestDim
        {
            get
            {
                // Largest absolute component, e.g. (3,-7,2) gives 7. Math.Abs throws
                // OverflowException for short.MinValue.
                short dx = Math.Abs(X), dy = Math.Abs(Y), dz = Math.Abs(Z);
                return Math.Max(dx, Math.Max(dy, dz));
            }
        }

        public int LengthSq
        {
            get { return X * X + Y * Y + Z * Z; }
        }

        public double Length
        {
            get { return Math.Sqrt(LengthSq); }
        }

        /// <summary>
        /// The Z difference is scaled by zlen before squaring so Z spacing can differ from X and Y;
        /// a=(0,0,0), b=(3,4,2), zlen 0.5 gives 9 + 16 + 1 = 26.
        /// </summary>
        public static float DistanceSq(Vector3s a, Vector3s b, float zlen)
        {
            int dx = a.X - b.X, dy = a.Y - b.Y;
            float dz = (a.Z - b.Z) * zlen;
            return dx * dx + dy * dy + dz * dz;
        }

        public static int Dot(Vector3s a, Vector3s b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        /// <summary>
        /// Floor rounds toward negative infinity before the cast, unlike the explicit conversion
        /// which truncates toward zero: -1.5 gives -2 here and -1 there.
        /// </summary>
        public static Vector3s Floor(Vector3 v)
        {
            return new Vector3s((short)Math.Floor(v.X), (short)Math.Floor(v.Y), (short)Math.Floor(v.Z));
        }

        public static Vector3s Ceiling(Vector3 v)
        {
            return new Vector3s((short)Math.Ceiling(v.X), (short)Math.Ceiling(v.Y), (short)Math.Ceiling(v.Z));
        }

        /// <summary>
        /// Math.Round defaults to rounding midpoints to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static Vector3s Round(Vector3 v)
        {
            return new Vector3s((short)Math.Round(v.X), (short)Math.Round(v.Y), (short)Math.Round(v.Z));
        }

        public static Vector3s Abs(Vector3s v)
        {
            return new Vector3s(Math.Abs(v.X), Math.Abs(v.Y), Math.Abs(v.Z));
        }

        public bool IsEvenMultiple(short step)
        {
            // ORing the three remainders gives zero only when every remainder is zero, so all
            // components are tested at once, e.g. (64,128,-64) with step 64 is true; a step of 0
            // throws.
            return ((X % step) | (Y % step) | (Z % step)) == 0;
        }

        /// <summary>
        /// Rounds each component down to a multiple of 64.
        /// </summary>
        public Vector3s VectorKey64()
        {
            Vector3s v;
            // Clearing the low six bits rounds toward negative infinity to a multiple of 64, so 70
            // gives 64 and -1 gives -64; the result is the corner of the 64-cube chunk holding the
            // point.
            v.X = (short)(X & (~0x3F));
            v.Y = (short)(Y & (~0x3F));
            v.Z = (short)(Z & (~0x3F));
            return v;
        }

        public static Vector3s VectorKey64(short X, short Y, short Z)
        {
            Vector3s v;
            v.X = (short)(X & (~0x3F));
            v.Y = (short)(Y & (~0x3F));
            v.Z = (short)(Z & (~0x3F));
            return v;
        }

        public int IntKey64()
        {
            // Packs each component's chunk number (value shifted right by 6, sign kept) into 10
            // bits: X at bits 0-9, Y at 10-19, Z at 20-29. Y is shifted left by 4 rather than
            // right by 6 and left by 10, and the mask drops its low bits. For (130, 64, 0), X
            // gives 2 and Y gives 1 at bit 10, so the key is 1026.
            return (1023 & (X >> 6)) | (1047552 & (Y << 4)) | (1072693248 & (Z << 14));
        }
        public static int IntKey64(short X, short Y, short Z)
        {
            return (1023 & (X >> 6)) | (1047552 & (Y << 4)) | (1072693248 & (Z << 14));
        }

        public static Vector3s FromIntKey64(int key)
        {
            // Each 10-bit field is moved to the top of the int and shifted back arithmetically,
            // which sign-extends it, then scaled by 64. Key 1026 decodes to (128, 64, 0), matching
            // VectorKey64 of (130, 64, 0); X = -1 packs as field 1023, which decodes to -64.
            return new Vector3s { X = (short)((key << 22) >> 16), Y = (short)(((key << 12) >> 22) << 6), Z = (short)(((key << 2) >> 22) << 6) };
        }

        public static Vector3s FromIntIndex64(int index)
        {
            // Inverse of IntIndex64: 6 bits per component with X lowest, giving in-chunk
            // coordinates 0..63.
            return new Vector3s { X = (short)(index & 0x3f), Y = (short)((index >> 6) & 0x3f), Z = (short)((index >> 12) & 0x3f) };
        }

        public Vector3s VectorIndex64()
        {
            Vector3s v;
            // Masking with 0x3F keeps each offset in 0..63 even for negative input, since it works
            // on two's complement bits: -1 gives 63, which added to its VectorKey64 of -64
            // rebuilds -1.
            v.X = (short)(0x3F & X);
            v.Y = (short)(0x3F & Y);
            v.Z = (short)(0x3F & Z);
            return v;
        }

        public static Vector3s VectorIndex64(short X, short Y, short Z)
        {
            Vector3s v;
            v.X = (short)(0x3F & X);
            v.Y = (short)(0x3F & Y);
            v.Z = (short)(0x3F & Z);
            return v;
        }

        public int IntIndex64()
        {
            // Shifts bind tighter than & and | here, so the three masked values land in bits 0-5,
            // 6-11 and 12-17; (5,1,2) packs to 5 + 64 + 8192 = 8261.
            return 63 & X | (63 & Y) << 6 | (63 & Z) << 12;
        }

        public static int IntIndex64(short X, short Y, short Z)
        {
            return 63 & X | (63 & Y) << 6 | (63 & Z) << 12;
        }

        /// <summary>
        /// Specifically for 64x64x64 chunks.
        /// </summary>
        public bool OnEdge64()
        {
            int x = X & 0x3F, y = Y & 0x3F, z = Z & 0x3F;
            // XOR with 0x3F gives 63 minus the local coordinate, so the product below is zero
            // exactly when some local coordinate is 0 or 63, that is, when the point lies on a
            // face of its chunk.
            int ix = x ^ 0x3F, iy = y ^ 0x3F, iz = z ^ 0x3F;
            return ((x * y * z * ix * iy * iz) == 0);
        }

        /// <summary>
        /// Specifically for 64x64x64 chunks.
        /// </summary>
        public bool OnEdge64(int step)
        {
            int x = X & 0x3F, y = Y & 0x3F, z = Z & 0x3F;
            // A value outside 0..63, including a negative one, has a bit above the low six set, so
            // the result is true when moving step along any axis leaves the chunk; local x 2 with
            // step 3 gives -1 and returns true.
            return (0xFFFFFFC0 & (
                (x + step) | (x - step) | (y + step) | (y - step) | (z + step) | (z - step)
                )) != 0;
        }

        public bool IsNeighbor26(Vector3s n)
        {
            // A point counts as its own neighbor, since zero differences pass.
            return Math.Abs(X - n.X) <= 1 && Math.Abs(Y - n.Y) <= 1 && Math.Abs(Z - n.Z) <= 1;
        }

        public static byte EncodeNeighborStep(Vector3s v, int step)
        {
            // Linear search of the 26 steps; a vector not in the table, including the zero vector
            // and multiples such as (2,0,0), encodes to 0.
            for (var i = 0; i < 26; i++)
                if (NeighborSteps26[i] == v) return EncodeNeighborStep(i, step);
            return 0;
        }

        public static byte EncodeNeighborStep(int i, int step)
        {
            // The low 5 bits hold the table index plus one, reserving 0 for no step; the high 3
            // bits hold step minus one, so steps 1..8 fit. Index 5 with step 3 gives 6 | 64 = 70.
            return (byte)((i + 1 & 0x1F) | ((step - 1) << 5));
        }

        public static Vector3s DecodeNeighborStep(byte b)
        {
            var s = (b >> 5) + 1;
            var i = (b & 0x1F) - 1;
            // A low field of 0 decodes to index -1, and 27..31 are also past the table; both
            // return Zero.
            if (i < 0 || i > 25) return new Vector3s();
            // Decoding 70 gives s = 3 and i = 5, so (0,0,1) * 3 = (0,0,3).
            return NeighborSteps26[i] * s;
        }

        /// <summary>
        /// The six face neighbors in the order -X, +X, -Y, +Y, -Z, +Z.
        /// </summary>
        public static readonly Vector3s[] NeighborSteps6 = new Vector3s[] {
            new Vector3s(-1, 0, 0), new Vector3s(1, 0, 0), new Vector3s(0, -1, 0),
            new Vector3s(0, 1, 0), new Vector3s(0, 0, -1), new Vector3s(0, 0, 1) };

        /// <summary>
        /// The first six entries match NeighborSteps6, then come the 12 edge steps with two nonzero
        /// components and the 8 corner steps; this order defines the indexes used by
        /// EncodeNeighborStep.
        /// </summary>
        public static readonly Vector3s[] NeighborSteps26 = new Vector3s[] {
            new Vector3s(-1, 0, 0), new Vector3s(1, 0, 0), new Vector3s(0, -1, 0),
            new Vector3s(0, 1, 0), new Vector3s(0, 0, -1), new Vector3s(0, 0, 1),
            new Vector3s((short)-1, (short)-1, (short)0), new Vector3s((short)1, (short)-1, (short)0), new Vector3s((short)-1, (short)1, (short)0),
            new Vector3s((short)1, (short)1, (short)0), new Vector3s((short)-1, (short)0, (short)-1), new Vector3s((short)1, (short)0, (short)-1),
            new Vector3s((short)-1, (short)0, (short)1), new Vector3s((short)1, (short)0, (short)1), new Vector3s((short)0, (short)-1, (short)-1),
            new Vector3s((short)0, (short)1, (short)-1), new Vector3s((short)0, (short)-1, (short)1), new Vector3s((short)0, (short)1, (short)1),
            new Vector3s((short)-1, (short)-1, (short)-1), new Vector3s((short)-1, (short)-1, (short)1), new Vector3s((short)-1, (short)1, (short)-1),
            new Vector3s((short)-1, (short)1, (short)1), new Vector3s((short)1, (short)-1, (short)-1), new Vector3s((short)1, (short)-1, (short)1),
            new Vector3s((short)1, (short)1, (short)-1), new Vector3s((short)1, (short)1, (short)1) };

        /// <summary>
        /// The 26 offsets ordered by Z, then Y, then X, with the center (0,0,0) moved to the last
        /// position, so the first 26 entries exclude the point itself.
        /// </summary>
        public static readonly Vector3s[] Neighborhood27 = new Vector3s[] {
        new Vector3s((short)-1, (short)-1, (short)-1), new Vector3s((short) 0, (short)-1, (short)-1), new Vector3s((short)1, (short)-1, (short)-1),
        new Vector3s((short)-1, (short) 0, (short)-1), new Vector3s((short) 0, (short) 0, (short)-1), new Vector3s((short)1, (short) 0, (short)-1),
        new Vector3s((short)-1, (short)1, (short)-1), new Vector3s((short) 0, (short)1, (short)-1), new Vector3s((short)1, (short)1, (short)-1),
        new Vector3s((short)-1, (short)-1, (short) 0), new Vector3s((short) 0, (short)-1, (short) 0), new Vector3s((short)1, (short)-1, (short) 0),
        new Vector3s((short)-1, (short) 0, (short) 0), new Vector3s((short)1, (short) 0, (short) 0),
        new Vector3s((short)-1, (short)1, (short) 0), new Vector3s((short) 0, (short)1, (short) 0), new Vector3s((short)1, (short)1, (short) 0),
        new Vector3s((short)-1, (short)-1, (short)1), new Vector3s((short) 0, (short)-1, (short)1), new Vector3s((short)1, (short)-1, (short)1),
        new Vector3s((short)-1, (short) 0, (short)1), new Vector3s((short) 0, (short) 0, (short)1), new Vector3s((short)1, (short) 0, (short)1),
        new Vector3s((short)-1, (short)1, (short)1), new Vector3s((short) 0, (short)1, (short)1), new Vector3s((short)1, (short)1, (short)1),
        new Vector3s((short)0, (short)0, (short)0) };

        /// <summary>
        /// Fills an unsafe array of vectors for each of the 26 neighbors.
        /// </summary>
        public unsafe void GetNeighbors26old(Vector3s* pArray26)
        {
            // Pinning the static array stops the garbage collector from moving it while it is read
            // through a pointer; the caller's buffer must have room for 26 vectors.
            fixed (Vector3s* ps = NeighborSteps26)
            {
                var dest = pArray26;
                var src = ps;
                for (var i = 0; i < 26; i++)
                {
                    dest->X = (short)(X + src->X);
                    dest->Y = (short)(Y + src->Y);
                    dest->Z = (short)(Z + src->Z);
                    dest++;
                    src++;
                }
            }
        }

        public unsafe void GetNeighbors26(Vector3s* pArray26)
        {
            fixed (Vector3s* ps = NeighborSteps26)
            {
                // Builds the ulong image of this vector to match the struct layout: X in bits
                // 0-15, Y from bit 24 and Z from bit 48, with the spare bytes zero.
                var temp = (ulong)(ushort)X | ((ulong)(ushort)Y << 24) | ((ulong)(ushort)Z << 48);
                var dest = (ulong*)pArray26;
                var src = (ulong*)ps;
                // Each 64-bit add offsets all three components at once; a step of -1 is 0xFFFF in
                // its field, and the carry it produces goes into the spare byte, leaving the field
                // equal to the wrapped 16-bit sum.
                for (var i = 0; i < 26; i++)
                {
                    *dest = temp + *src;
                    dest++;
                    src++;
                }
            }
        }

        public unsafe void GetNeighbors26(Vector3s* pArray26, int step)
        {
            fixed (Vector3s* ps = NeighborSteps26)
            {
                // Multiplying the packed step by step scales every field together; 0xFFFF * 2 =
                // 0x1FFFE leaves 0xFFFE, which is -2, with the excess in the spare byte.
                var temp = (ulong)(ushort)X | ((ulong)(ushort)Y << 24) | ((ulong)(ushort)Z << 48);
                var dest = (ulong*)pArray26;
                var src = (ulong*)ps;
                for (var i = 0; i < 26; i++)
                {
                    *dest = temp + *src * (uint)step;
                    dest++;
                    src++;
                }
            }
        }

        public Vector3s[] GetNeighbors26(int step)
        {
            var array = new Vector3s[26];
            // Copying first keeps the shared static NeighborSteps26 unchanged while the offsets
            // are scaled in place.
            NeighborSteps26.CopyTo(array, 0);
            for (var i = 0; i < 26; i++)
            {
                // Each result is this point plus step times the offset, narrowed to short.
                array[i].X = (short)(array[i].X * step + this.X);
                array[i].Y = (short)(array[i].Y * step + this.Y);
                array[i].Z = (short)(array[i].Z * step + this.Z);
            }
            return array;
        }

        /// <summary>
        /// Same as GetNeighbors26(step) but with 27 entries, the last being this point itself.
        /// </summary>
        public Vector3s[] GetNeighbors27(int step)
        {
            var array = new Vector3s[27];
            Neighborhood27.CopyTo(array, 0);
            for (var i = 0; i < 27; i++)
            {
                array[i].X = (short)(array[i].X * step + this.X);
                array[i].Y = (short)(array[i].Y * step + this.Y);
                array[i].Z = (short)(array[i].Z * step + this.Z);
            }
            return array;
        }

        public static IEnumerable<Vector3s> GetNeighborScan(Region3i bounds, short step)
        {
            // Loops start at 0 and climb to the exclusive upper bounds, skipping points below the
            // lower bounds, so only non-negative multiples of step inside the region are produced;
            // X1 10, X2 20 and step 4 yield x = 12 and 16.
            for (short z = 0; z < bounds.Z2; z += step)
                for (short y = 0; y < bounds.Y2; y += step)
                    for (short x = 0; x < bounds.X2; x += step)
                        if (x >= bounds.X1 && y >= bounds.Y1 && z >= bounds.Z1)
                            yield return new Vector3s(x, y, z);
        }

        /// <summary>
        /// Yields points along the line between points in the input sequence with with no gaps.
        /// </summary>
        public static IEnumerable<Vector3s> MakeContinuousPath(IEnumerable<Vector3s> path)
        {
            // t holds the previous input point; it is null only before the first point, which is
            // yielded unchanged.
            Vector3s? t = null;
            foreach (var current in path)
            {
                // Equal consecutive points count as neighbors, so both are yielded.
                if (t != null && !current.IsNeighbor26(t.Value))
                {
                    // The current point is not a neighbor to the previous point so
                    // we need to sample the line between the two points
                    // The current point is the end of the line.
                    // We skip the first point on the line to avoid returning the same point twice.
                    foreach (var pt in MakeContinuousLine(t.Value, current).Skip(1))
                        yield return pt;
                }
                else
                    yield return current;

                // Save the current point as the next previous point.
                t = current;
            }
        }

        /// <summary>
        /// Returns an enumeration starting at a and continuing down the line until it reaches b.  Not very optimized.
        /// </summary>
        public static IEnumerable<Vector3s> MakeContinuousLine(Vector3s a, Vector3s b)
        {
            Vector3s t = a;
            yield return t;
            // we still can get duplicate points for steep lines, but this could be handled in the user code.
            Vector3s mag = b - a;
            // max is the largest absolute component of b - a, so diff advances that axis by
            // exactly 1 per step and the others by a fraction. If a equals b, max is 0, but the
            // loop never runs because a point is its own neighbor.
            int max = Math.Max(Math.Abs(mag.X), Math.Max(Math.Abs(mag.Y), Math.Abs(mag.Z)));
            Vector3 diff = (Vector3)mag / max;
            int n = 0;
            while (!t.IsNeighbor26(b))
            {
                // Adding 0.5 before the short cast rounds to nearest for non-negative coordinates,
                // since the cast truncates toward zero. From (0,0,0) to (4,2,0), diff is (1,0.5,0)
                // and the loop yields (1,1,0), (2,1,0), (3,2,0), then stops because (3,2,0)
                // touches b.
                t = new Vector3s((short)(a.X + 0.5f + ++n * diff.X),
                    (short)(a.Y + 0.5f + n * diff.Y),
                    (short)(a.Z + 0.5f + n * diff.Z));
                yield return t;
            }
            // The loop stops once t touches b, so b is added unless the last sample already equals
            // it; the trace above ends with (4,2,0).
            if (t != b) yield return b;
        }

    }

    /// <summary>
    /// A named measurement with units. A default instance has isSet false; the constructor and the
    /// Value setter set it true. OldValue works the same way with hasOldValue, which only its
    /// setter sets.
    /// </summary>
    public struct MeasurementData
    {
        private string m_Name;
        private string m_Units;
        private double m_Value;
        private double m_OldValue;
        public bool isSet;
        public bool hasOldValue;

        public MeasurementData(string name, string units, double value)
        {
            m_Name = name;
            m_Units = units;
            m_Value = value;
            isSet = true;
            m_OldValue = 0;
            hasOldValue = false;
        }

        public string Name { get { return m_Name; } set { m_Name = value; } }
        public string Units { get { return m_Units; } set { m_Units = value; } }
        public double Value { get { return m_Value; } set { isSet = true; m_Value = value; } }

        public double OldValue { get { return m_OldValue; } set { hasOldValue = true; m_OldValue = value; } }

        public string[] ToMeasurementDataArray()
        {
            // The order is name, value, units; the value text uses the current culture's number
            // format, as does ToString.
            return new string[3] { m_Name, m_Value.ToString(), m_Units };
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", m_Name, m_Value, m_Units);
        }
    }

    /// <summary>
    /// Describes the alpha blending mode and related parameters
    /// </summary>
    public class BlendingParams : IBlendingParams, IParamApply, ICloneable<IBlendingParams>
    {
        /// <summary>
        /// Chooses alpha blending function. When !HasAlpha in the 
        /// primitive parameters, this is (forcibly) set to none, 
        /// to skip alpha blending calculations in the shader.
        /// </summary>
        private BlendingTechnique m_blendingTechnique;

        private float m_blendFactor;

        public BlendingTechnique BlendingTechnique
        {
            get { return m_blendingTechnique; }
            set { m_blendingTechnique = value; }
        }

        /// <summary>
        /// Gets or sets the blend factor applied to the final (blended) fragment color.
        /// </summary>
        public float BlendFactor
        {
            get { return m_blendFactor; }
            set { m_blendFactor = value; }
        }
        
        /// <summary>
        /// Creates a new BlendingParams instance.
        /// </summary>
        public BlendingParams()
        {
            // Defaults are no blending and a factor of 1.
            BlendingTechnique = BlendingTechnique.None;
            BlendFactor = 1f;
        }

        public IBlendingParams Clone(bool deep) {
            // deep is ignored; MemberwiseClone copies the technique and factor fields into a new
            // instance.
            return (IBlendingParams)this.MemberwiseClone();
        }
        
        public virtual void ApplyParams(IParamSetter s)
        {
            s.SetBlending(BlendingTechnique, BlendFactor);
        }
    }

    /// <summary>
    /// Primitive parameters for point sprites.
    /// </summary>
    public class DotParams : Vertex4DParams, IDotParams, IParamApply, IParamApplyDropShadow, ICloneable<IDotParams>
    {
        private IRendererParams m_renderer;
        private IShadowParams m_dropShadow;
        /// <summary>
        /// Gets or sets the texture image.
        /// </summary>
        private ITexture2D m_image;
        private PixelValue m_color;
        public IRendererParams Renderer { get { return m_renderer; } private set { m_renderer = value; } }
        public IShadowParams DropShadow { get { return m_dropShadow; } private set { m_dropShadow = value; } }

        /// <summary>
        /// Gets or sets the texture image.
        /// </summary>
        public ITexture2D Image
        {
            get { return m_image; }
            set { m_image = value; }
	    }
        public PixelValue Color { get { return m_color; } set { m_color = value; } }
        /// <summary>
        /// Creates a new DotParams instance.
        /// </summary>
        public DotParams()
        {
            // A new instance starts with its own shadow and renderer objects, white color and no
            // image.
            DropShadow = new ShadowParams();
            Renderer = new RendererParams();
            Color = PixelValue.White;
        }

        public IDotParams Clone(bool deep)
        {
            // MemberwiseClone leaves the copy sharing DropShadow, Renderer and Image with the
            // original; deep replaces only the shadow and renderer with their own clones, so Image
            // stays shared either way.
            var a = (DotParams)this.MemberwiseClone();
            if (deep)
            {
                if (this.DropShadow != null)
                    a.DropShadow = this.DropShadow.Clone(deep);
                if (Renderer != null)
                    a.Renderer = this.Renderer.Clone(deep);
            }
            
            return a;
        }

        public override void ApplyParams(IParamSetter s)
        {
            base.ApplyParams(s);
            s.SetTexture("Image", Image);
            s.SetValue("HasImage", Image != null); // tells the shader to modulate by the sample color.
            s.SetValue("ForeColor", Color);
            Renderer.ApplyParams(s);
            // Blending is set last, after the base and renderer parameters, to additive with a
            // factor of 0, independent of any BlendingParams.
            s.SetBlending(BlendingTechnique.Add, 0f);
        }

        public void ApplyDropShadow(IParamSetter s, Viewport viewport) {
            // The normal parameters go first, then WorldViewProj and ForeColor are overwritten so
            // the same dot draws as a shifted shadow.
            ApplyParams(s);
            // The translation comes after the projection in the product, so it shifts projected
            // coordinates; 2 * offset / size turns a pixel offset into device units because the
            // viewport spans 2 units, e.g. 3 px on a 600 px width gives 0.01.
            s.SetValue("WorldViewProj", Renderer.WorldTransform * Renderer.ViewTransform *
                Renderer.ProjectionTransform * Matrix.Translation((2f * this.DropShadow.ShadowOffset.X) / viewport.Width,
                (2f * this.DropShadow.ShadowOffset.Y) / viewport.Height, 0f));
            s.SetValue("ForeColor", DropShadow.ShadowColor);
        }
    }
}
