/*
 * Holds four floats, used either as a homogeneous point or as an RGBA colour. It offers indexed
 * access by position, a copy into an array, linear interpolation, per-component clamping and exact
 * value equality. The Vector3 constructor appends W, and AsVector3 drops W again without dividing
 * by it. Equals(Vector4), Equals(object) and == all reduce to the same exact componentwise
 * comparison.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A four-component float vector: a homogeneous point or an RGBA colour.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("({X}, {Y}, {Z}, {W})")]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x; Y = y; Z = z; W = w;
        }

        public Vector4(Vector3 xyz, float w)
        {
            X = xyz.X; Y = xyz.Y; Z = xyz.Z; W = w;
        }

        /// <summary>
        /// X, Y and Z without W.
        /// </summary>
        public Vector3 AsVector3()
        {
            return new Vector3(X, Y, Z);
        }

        public static Vector4 Zero
        {
            get { return new Vector4(); }
        }

        /// <summary>
        /// Index 0 to 3 maps to X, Y, Z and W in that order. Any other index, negatives included,
        /// throws ArgumentOutOfRangeException in both the getter and the setter.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    case 3: return W;
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    case 3: W = value; break;
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
        }

        public float[] AsArray()
        {
            // Builds a new four-element array on each call in X, Y, Z, W order; writing into the
            // array leaves the vector unchanged.
            return new[] { X, Y, Z, W };
        }

        public static Vector4 Lerp(Vector4 a, Vector4 b, float amount)
        {
            // An amount of 0 gives a, 1 gives b and 0.5 the midpoint. Amounts outside 0..1
            // extrapolate: a = (0,0,0,0), b = (2,2,2,2) and amount 1.5 give (3,3,3,3).
            return a + (b - a) * amount;
        }

        public static Vector4 Clamp(Vector4 v, Vector4 min, Vector4 max)
        {
            // Each component is first raised to min, then lowered to max, so max wins when min
            // exceeds it. For example, v.X = 5, min.X = 0, max.X = 1 gives Max(5,0) = 5, then
            // Min(5,1) = 1.
            return new Vector4(Math.Min(Math.Max(v.X, min.X), max.X), Math.Min(Math.Max(v.Y, min.Y), max.Y),
                               Math.Min(Math.Max(v.Z, min.Z), max.Z), Math.Min(Math.Max(v.W, min.W), max.W));
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator -(Vector4 a) { return new Vector4(-a.X, -a.Y, -a.Z, -a.W); }
        public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
        public static Vector4 operator *(float s, Vector4 a) { return a * s; }
        public static Vector4 operator /(Vector4 a, float s) { return new Vector4(a.X / s, a.Y / s, a.Z / s, a.W / s); }
        /// <summary>
        /// Floats are compared exactly, so a NaN in any component makes == false even against the
        /// same value.
        /// </summary>
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public bool Equals(Vector4 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector4 && Equals((Vector4)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 5) ^ (Z.GetHashCode() << 11) ^ (W.GetHashCode() << 17);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})", X, Y, Z, W);
        }
    }
}
