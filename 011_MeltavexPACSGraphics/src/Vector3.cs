using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A three-component float vector. Points are row vectors: they transform as v * M, so the
    /// translation of a matrix sits in M41..M43.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("({X}, {Y}, {Z})")]
    public struct Vector3 : IEquatable<Vector3>, IEquatableAlmost<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        public Vector3(Vector2 xy, float z)
        {
            X = xy.X; Y = xy.Y; Z = z;
        }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 AllOne { get { return new Vector3(1, 1, 1); } }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public float LengthSquared
        {
            get { return X * X + Y * Y + Z * Z; }
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        /// <summary>
        /// The zero vector stays zero.
        /// </summary>
        public static Vector3 Normalize(Vector3 v)
        {
            float length = v.Length;
            return length == 0 ? v : v / length;
        }

        public bool EqualsAlmost(Vector3 other, float epsilon)
        {
            return Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).Length;
        }

        public static float DistanceSquared(Vector3 a, Vector3 b)
        {
            return (a - b).LengthSquared;
        }

        public static Vector3 Minimize(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Vector3 Maximize(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        public static Vector3 Clamp(Vector3 v, Vector3 min, Vector3 max)
        {
            return Minimize(Maximize(v, min), max);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount)
        {
            return a + (b - a) * amount;
        }

        public static Vector3 Floor(Vector3 v)
        {
            return new Vector3((float)Math.Floor(v.X), (float)Math.Floor(v.Y), (float)Math.Floor(v.Z));
        }

        /// <summary>
        /// The fractional part of each component, v - Floor(v), so always in 0..1.
        /// </summary>
        public static Vector3 Frac(Vector3 v)
        {
            return v - Floor(v);
        }

        /// <summary>
        /// The point as (x, y, z, 1) times the matrix, without the divide by w.
        /// </summary>
        public static Vector4 Transform(Vector3 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44);
        }

        /// <summary>
        /// The point transformed and brought back to w = 1.
        /// </summary>
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            Vector4 r = Transform(v, m);
            return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
        }

        /// <summary>
        /// A direction through the upper 3x3 of the matrix; the translation does not apply.
        /// </summary>
        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        /// <summary>
        /// A normal through a matrix without shear, where a normal transforms like a direction.
        /// </summary>
        public static Vector3 TransformNormalOrtho(Vector3 v, Matrix m)
        {
            return TransformNormal(v, m);
        }

        /// <summary>
        /// A surface normal through the transform whose inverse is given: normals transform with
        /// the inverse transpose, i.e. with the transpose of the given inverse.
        /// </summary>
        public static Vector3 TransformNormalWithInverse(Vector3 n, Matrix inverse)
        {
            return new Vector3(
                n.X * inverse.M11 + n.Y * inverse.M12 + n.Z * inverse.M13,
                n.X * inverse.M21 + n.Y * inverse.M22 + n.Z * inverse.M23,
                n.X * inverse.M31 + n.Y * inverse.M32 + n.Z * inverse.M33);
        }

        /// <summary>
        /// The step along the transformed normal that covers, once taken back through the inverse,
        /// the same distance along v as v itself does.
        /// </summary>
        public static Vector3 TransformNormalLengthWithInverse(Vector3 v, Matrix transform, Matrix inverse)
        {
            float length = v.Length;
            if (length == 0)
                return Zero;
            Vector3 n = Normalize(TransformNormalWithInverse(v, inverse));
            float along = Dot(TransformNormal(n, inverse), v / length);
            return along == 0 ? Zero : n * (length / along);
        }

        /// <summary>
        /// The length of the direction after the transform.
        /// </summary>
        public static float TransformedLength(Vector3 v, Matrix m)
        {
            return TransformNormal(v, m).Length;
        }

        /// <summary>
        /// Some vector perpendicular to v, built from the axis least aligned with v.
        /// </summary>
        public static Vector3 GetANormal(Vector3 v)
        {
            float ax = Math.Abs(v.X), ay = Math.Abs(v.Y), az = Math.Abs(v.Z);
            Vector3 axis = (ax <= ay && ax <= az) ? UnitX : (ay <= az ? UnitY : UnitZ);
            return Cross(v, axis);
        }

        /// <summary>
        /// The point on the line through start and end closest to p; between tells whether it
        /// lies on the segment itself.
        /// </summary>
        public static Vector3 IsBetweenSegment(Vector3 p, Vector3 start, Vector3 end, out bool between)
        {
            Vector3 d = end - start;
            float lengthSquared = d.LengthSquared;
            float t = lengthSquared == 0 ? 0 : Dot(p - start, d) / lengthSquared;
            between = t >= 0 && t <= 1;
            return start + d * t;
        }

        /// <summary>
        /// A window point (pixels, depth in minZ..maxZ) back to the space the inverse
        /// world-view-projection leads to.
        /// </summary>
        public static Vector3 Unproject(Vector3 point, float x, float y, float width, float height, float minZ, float maxZ, Matrix inverseWorldViewProjection)
        {
            var v = new Vector3(
                (point.X - x) / width * 2f - 1f,
                -((point.Y - y) / height * 2f - 1f),
                (point.Z - minZ) / (maxZ - minZ));
            return TransformCoordinate(v, inverseWorldViewProjection);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
        public static Vector3 operator +(Vector3 a, float s) { return new Vector3(a.X + s, a.Y + s, a.Z + s); }
        public static Vector3 operator -(Vector3 a, float s) { return new Vector3(a.X - s, a.Y - s, a.Z - s); }
        public static Vector3 operator -(float s, Vector3 a) { return new Vector3(s - a.X, s - a.Y, s - a.Z); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        /// <summary>
        /// Drops Z.
        /// </summary>
        public static explicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>
        /// A point of the XY plane (Z = 0).
        /// </summary>
        public static explicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.X, v.Y, 0);
        }

        public bool Equals(Vector3 other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && Equals((Vector3)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 7) ^ (Z.GetHashCode() << 14);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", X, Y, Z);
        }
    }
}
