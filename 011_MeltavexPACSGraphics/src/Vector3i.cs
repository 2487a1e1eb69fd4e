/*
 * Holds integer triples, such as grid indices or sizes. Float vectors convert to it by flooring or
 * ceiling each component. Triples combine by componentwise min, max, addition and subtraction, and
 * widen implicitly to Vector3 for float math. Both == and Equals(object) go through
 * Equals(Vector3i), so every equality path compares the same three fields.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A three-component integer vector, e.g. a voxel index or a grid size.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("({X}, {Y}, {Z})")]
    public struct Vector3i : IEquatable<Vector3i>
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3i(int x, int y, int z)
        {
            X = x; Y = y; Z = z;
        }

        public static Vector3i Floor(Vector3 v)
        {
            // Math.Floor rounds toward negative infinity before the cast, so (-0.5, 1.5, 2) gives
            // (-1, 1, 2), where a plain int cast would give 0 for -0.5.
            return new Vector3i((int)Math.Floor(v.X), (int)Math.Floor(v.Y), (int)Math.Floor(v.Z));
        }

        public static Vector3i Ceiling(Vector3 v)
        {
            // Rounds each component up, so (-0.5, 1.2, 2) gives (0, 2, 2).
            return new Vector3i((int)Math.Ceiling(v.X), (int)Math.Ceiling(v.Y), (int)Math.Ceiling(v.Z));
        }

        public static Vector3i Min(Vector3i a, Vector3i b)
        {
            return new Vector3i(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Vector3i Max(Vector3i a, Vector3i b)
        {
            return new Vector3i(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        public static Vector3i operator +(Vector3i a, Vector3i b) { return new Vector3i(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3i operator -(Vector3i a, Vector3i b) { return new Vector3i(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static bool operator ==(Vector3i a, Vector3i b) { return a.Equals(b); }
        public static bool operator !=(Vector3i a, Vector3i b) { return !a.Equals(b); }

        public static implicit operator Vector3(Vector3i v)
        {
            // The conversion is implicit, but ints above 2^24 in magnitude round to the nearest
            // representable float.
            return new Vector3(v.X, v.Y, v.Z);
        }

        public bool Equals(Vector3i other)
        {
            return X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3i && Equals((Vector3i)obj);
        }

        public override int GetHashCode()
        {
            // Y and Z are shifted by 10 and 20 bits before the XOR, so (1,0,0) and (0,1,0) hash
            // differently; bits shifted past bit 31 are dropped.
            return X ^ (Y << 10) ^ (Z << 20);
        }
    }
}
