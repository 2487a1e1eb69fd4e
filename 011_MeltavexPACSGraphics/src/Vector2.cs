/*
 * A mutable two-component float value type with length, normalization, dot product and distance
 * helpers, arithmetic and exact equality operators, and a helper for the slope and intercept of a
 * linear remap between two ranges.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A two-component float vector.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("({X}, {Y})")]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x; Y = y;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(); }
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
        }

        public float LengthSquared
        {
            get { return X * X + Y * Y; }
        }

        public void Normalize()
        {
            // Replaces this value in place; called on a copy, such as a Vector2 read from a
            // property, the change is lost.
            this = Normalize(this);
        }

        public static Vector2 Normalize(Vector2 v)
        {
            float length = v.Length;
            // A zero vector comes back unchanged rather than divided by zero, so the result is (0,
            // 0), not NaN. Check Length when a unit result is required.
            return length == 0 ? v : v / length;
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).Length;
        }

        public static float DistanceSquared(Vector2 a, Vector2 b)
        {
            // Skips the square root, which is enough for comparing distances.
            return (a - b).LengthSquared;
        }

        /// <summary>
        /// Gives the slope (X) and intercept (Y) of the linear map that takes the range
        /// bounds.X..bounds.Y onto target.X..target.Y.
        /// </summary>
        public static Vector2 SlopeInterceptToConvertBounds(Vector2 bounds, Vector2 target)
        {
            // For example, bounds (-1000, 1000) onto target (0, 255) give slope 0.1275 and
            // intercept 127.5, so 1000 maps to 255. Equal bounds divide by zero and give
            // non-finite values.
            float slope = (target.Y - target.X) / (bounds.Y - bounds.X);
            return new Vector2(slope, target.X - slope * bounds.X);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public bool Equals(Vector2 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2 && Equals((Vector2)obj);
        }

        public override int GetHashCode()
        {
            // Shifting Y's hash keeps (a, b) and (b, a) from hashing alike in most cases, which a
            // plain XOR would not.
            return X.GetHashCode() ^ (Y.GetHashCode() << 7);
        }

        public override string ToString()
        {
            // string.Format with no provider uses the current culture, so the decimal separator
            // follows the machine's settings.
            return string.Format("({0}, {1})", X, Y);
        }
    }
}
