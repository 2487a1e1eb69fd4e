using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The plane Normal . p + D = 0; DotCoordinate is positive on the side the normal points to.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Normal} {D}")]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d)
        {
            Normal = normal; D = d;
        }

        /// <summary>
        /// The plane through point with the given normal.
        /// </summary>
        public Plane(Vector3 point, Vector3 normal)
        {
            Normal = normal; D = -Vector3.Dot(normal, point);
        }

        /// <summary>
        /// The plane through three points, its normal by the right-hand rule on p1, p2, p3.
        /// </summary>
        public Plane(Vector3 p1, Vector3 p2, Vector3 p3)
            : this(p1, Vector3.Normalize(Vector3.Cross(p2 - p1, p3 - p1)))
        {
        }

        /// <summary>
        /// The point of the plane nearest the origin.
        /// </summary>
        public Vector3 PointClosestToOrigin
        {
            get { return Normal * (-D / Normal.LengthSquared); }
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        /// <summary>
        /// Scales normal and D so that the normal has unit length; the plane stays the same.
        /// </summary>
        public static Plane Normalize(Plane p)
        {
            float length = p.Normal.Length;
            return length == 0 ? p : new Plane(p.Normal / length, p.D / length);
        }

        public static float DotCoordinate(Plane p, Vector3 point)
        {
            return Vector3.Dot(p.Normal, point) + p.D;
        }

        public static float DotNormal(Plane p, Vector3 normal)
        {
            return Vector3.Dot(p.Normal, normal);
        }

        /// <summary>
        /// The signed distance of the point, positive on the normal's side.
        /// </summary>
        public float GetDistanceToPlane(Vector3 point)
        {
            return DotCoordinate(this, point) / Normal.Length;
        }

        public static float GetDistanceToPlane(Plane p, Vector3 point)
        {
            return p.GetDistanceToPlane(point);
        }

        /// <summary>
        /// The foot of the perpendicular from point onto the plane.
        /// </summary>
        public static Vector3 ProjectVector(Plane p, Vector3 point)
        {
            return point - p.Normal * (DotCoordinate(p, point) / p.Normal.LengthSquared);
        }

        /// <summary>
        /// True when the normals point along the same line (either way).
        /// </summary>
        public static bool Parallel(Plane a, Plane b)
        {
            Vector3 na = Vector3.Normalize(a.Normal), nb = Vector3.Normalize(b.Normal);
            return Vector3.Cross(na, nb).LengthSquared < 1e-10f;
        }

        /// <summary>
        /// The plane carried along with the points a transform moves: the plane row vector times
        /// the transpose of the inverse.
        /// </summary>
        public static Plane Transform(Plane p, Matrix m)
        {
            Matrix inv = Matrix.Invert(m);
            float a = p.Normal.X, b = p.Normal.Y, c = p.Normal.Z, d = p.D;
            return new Plane(
                new Vector3(a * inv.M11 + b * inv.M12 + c * inv.M13 + d * inv.M14,
                            a * inv.M21 + b * inv.M22 + c * inv.M23 + d * inv.M24,
                            a * inv.M31 + b * inv.M32 + c * inv.M33 + d * inv.M34),
                a * inv.M41 + b * inv.M42 + c * inv.M43 + d * inv.M44);
        }

        /// <summary>
        /// Where the line through start and end meets the plane; false when it runs parallel.
        /// </summary>
        public static bool Intersects(Plane p, Vector3 start, Vector3 end, out Vector3 intersection)
        {
            float ds = DotCoordinate(p, start), de = DotCoordinate(p, end);
            if (ds == de)
            {
                intersection = start;
                return ds == 0;
            }
            intersection = Vector3.Lerp(start, end, ds / (ds - de));
            return true;
        }

        public static PlaneIntersectionType Intersects(Plane p, BoundingSphere sphere)
        {
            float distance = GetDistanceToPlane(p, sphere.Center);
            if (distance > sphere.Radius)
                return PlaneIntersectionType.Front;
            if (distance < -sphere.Radius)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public static PlaneIntersectionType Intersects(Plane p, BoundingBox box)
        {
            return BoundingBox.Intersects(box, p);
        }

        public static Plane operator -(Plane p)
        {
            return new Plane(-p.Normal, -p.D);
        }

        public static bool operator ==(Plane a, Plane b)
        {
            return a.Normal == b.Normal && a.D == b.D;
        }

        public static bool operator !=(Plane a, Plane b)
        {
            return !(a == b);
        }

        public bool Equals(Plane other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Plane && Equals((Plane)obj);
        }

        public override int GetHashCode()
        {
            return Normal.GetHashCode() ^ D.GetHashCode();
        }
    }
}
