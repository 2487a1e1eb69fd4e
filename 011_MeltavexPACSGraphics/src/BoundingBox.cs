/*
 * Keeps an axis-aligned box as two corner vectors and supplies tests of it against points, boxes,
 * spheres and planes. It also has builders that make new boxes from point sets, spheres, merges,
 * overlaps, transforms and scaling. The static methods take boxes by value and share no state. The
 * sphere test and Intersects reuse the box-against-box Contains, and Transform feeds GetCorners
 * into FromPoints. GetIntersection, and FromPoints given no points, can yield Minimum above
 * Maximum, and no member checks for that.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// An axis-aligned box from Minimum to Maximum.
    /// </summary>
    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public Vector3 Minimum;
        public Vector3 Maximum;

        public BoundingBox(Vector3 minimum, Vector3 maximum)
        {
            Minimum = minimum; Maximum = maximum;
        }

        public Vector3 Center
        {
            get { return (Minimum + Maximum) * 0.5f; }
        }

        public Vector3 Size
        {
            get { return Maximum - Minimum; }
        }

        public float Volume
        {
            // With Minimum above Maximum the sign depends on how many axes are inverted; two
            // inverted axes give a positive product.
            get { Vector3 s = Size; return s.X * s.Y * s.Z; }
        }

        /// <summary>
        /// The six faces, normals pointing into the box.
        /// </summary>
        public Plane[] Planes
        {
            get { return GetInwardPlanes(); }
        }

        public Plane[] GetInwardPlanes()
        {
            // Builds a fresh array on each call: the Minimum and Maximum faces of X, then Y, then
            // Z. Minimum faces get positive unit normals and Maximum faces negative ones, so all
            // six point inward.
            return new[]
                   {
                       new Plane(Minimum, Vector3.UnitX), new Plane(Maximum, -Vector3.UnitX),
                       new Plane(Minimum, Vector3.UnitY), new Plane(Maximum, -Vector3.UnitY),
                       new Plane(Minimum, Vector3.UnitZ), new Plane(Maximum, -Vector3.UnitZ),
                   };
        }

        /// <summary>
        /// The eight corners; bit 0 of the index picks X, bit 1 Y, bit 2 Z (0 = Minimum).
        /// </summary>
        public Vector3[] GetCorners()
        {
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Example: i = 5 is binary 101, so X and Z come from Maximum and Y from Minimum.
                corners[i] = new Vector3((i & 1) == 0 ? Minimum.X : Maximum.X,
                                         (i & 2) == 0 ? Minimum.Y : Maximum.Y,
                                         (i & 4) == 0 ? Minimum.Z : Maximum.Z);
            }
            return corners;
        }

        public static ContainmentType Contains(BoundingBox box, Vector3 point)
        {
            return point.X >= box.Minimum.X && point.X <= box.Maximum.X &&
                   point.Y >= box.Minimum.Y && point.Y <= box.Maximum.Y &&
                   point.Z >= box.Minimum.Z && point.Z <= box.Maximum.Z
                       ? ContainmentType.Contains
                       : ContainmentType.Disjoint;
        }

        public static ContainmentType Contains(BoundingBox box, BoundingBox other)
        {
            // Separation on any one axis means disjoint; the strict comparisons let boxes that
            // only share a face count as meeting.
            if (other.Maximum.X < box.Minimum.X || other.Minimum.X > box.Maximum.X ||
                other.Maximum.Y < box.Minimum.Y || other.Minimum.Y > box.Maximum.Y ||
                other.Maximum.Z < box.Minimum.Z || other.Minimum.Z > box.Maximum.Z)
                return ContainmentType.Disjoint;
            // Example: box (0,0,0)-(2,2,2) and other (1,1,1)-(3,3,3) overlap, but other.Maximum
            // lies outside, so the result is Intersects.
            return Contains(box, other.Minimum) == ContainmentType.Contains && Contains(box, other.Maximum) == ContainmentType.Contains
                       ? ContainmentType.Contains
                       : ContainmentType.Intersects;
        }

        public static ContainmentType Contains(BoundingBox box, BoundingSphere sphere)
        {
            // The clamp finds the box point nearest the center; if that point is farther than the
            // radius, the sphere cannot touch the box. Comparing squares avoids a square root.
            Vector3 nearest = Vector3.Clamp(sphere.Center, box.Minimum, box.Maximum);
            if (Vector3.DistanceSquared(nearest, sphere.Center) > sphere.Radius * sphere.Radius)
                return ContainmentType.Disjoint;
            // A sphere fits in an axis-aligned box exactly when its enclosing cube does. Example:
            // box 0..10 on each axis, center (5,5,5), radius 5 gives cube 0..10 and Contains.
            Vector3 r = new Vector3(sphere.Radius, sphere.Radius, sphere.Radius);
            return Contains(box, new BoundingBox(sphere.Center - r, sphere.Center + r));
        }

        public static bool Intersects(BoundingBox a, BoundingBox b)
        {
            return Contains(a, b) != ContainmentType.Disjoint;
        }

        public static bool Intersects(BoundingBox box, Ray ray, out float distance)
        {
            return Ray.Intersects(ray, box, out distance);
        }

        /// <summary>
        /// Which side of the plane the box lies on, tested with the corners nearest and furthest
        /// along the normal.
        /// </summary>
        public static PlaneIntersectionType Intersects(BoundingBox box, Plane plane)
        {
            Vector3 n = plane.Normal;
            // far is the corner furthest along the normal and near the least far: each axis takes
            // Maximum where the normal component is non-negative.
            var far = new Vector3(n.X >= 0 ? box.Maximum.X : box.Minimum.X,
                                  n.Y >= 0 ? box.Maximum.Y : box.Minimum.Y,
                                  n.Z >= 0 ? box.Maximum.Z : box.Minimum.Z);
            var near = new Vector3(n.X >= 0 ? box.Minimum.X : box.Maximum.X,
                                   n.Y >= 0 ? box.Minimum.Y : box.Maximum.Y,
                                   n.Z >= 0 ? box.Minimum.Z : box.Maximum.Z);
            // If even near is in front, the whole box is; if even far is behind, all of it is. A
            // corner exactly on the plane gives Intersecting.
            if (Plane.DotCoordinate(plane, near) > 0)
                return PlaneIntersectionType.Front;
            if (Plane.DotCoordinate(plane, far) < 0)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public static BoundingBox FromPoints(IEnumerable<Vector3> points)
        {
            // Extreme starting values let the first point set both corners; an empty sequence
            // returns them as they are.
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 p in points)
            {
                min = Vector3.Minimize(min, p);
                max = Vector3.Maximize(max, p);
            }
            return new BoundingBox(min, max);
        }

        public static BoundingBox FromSphere(BoundingSphere sphere)
        {
            var r = new Vector3(sphere.Radius, sphere.Radius, sphere.Radius);
            return new BoundingBox(sphere.Center - r, sphere.Center + r);
        }

        public static BoundingBox Merge(BoundingBox a, BoundingBox b)
        {
            return new BoundingBox(Vector3.Minimize(a.Minimum, b.Minimum), Vector3.Maximize(a.Maximum, b.Maximum));
        }

        /// <summary>
        /// The overlap of the two boxes; where they do not meet, Minimum exceeds Maximum.
        /// </summary>
        public static BoundingBox GetIntersection(BoundingBox a, BoundingBox b)
        {
            // Example: (0,0,0)-(2,2,2) with (1,1,1)-(3,3,3) gives (1,1,1)-(2,2,2); with
            // (5,5,5)-(6,6,6), Minimum (5,5,5) ends above Maximum (2,2,2).
            return new BoundingBox(Vector3.Maximize(a.Minimum, b.Minimum), Vector3.Minimize(a.Maximum, b.Maximum));
        }

        /// <summary>
        /// The axis-aligned box around the transformed corners.
        /// </summary>
        public static BoundingBox Transform(BoundingBox box, Matrix m)
        {
            // All eight corners are needed because a rotation can move any of them to an extreme.
            // The result can exceed the turned box: a unit cube rotated 45 degrees about Z spans
            // about 1.41 in X and Y.
            Vector3[] corners = box.GetCorners();
            for (int i = 0; i < corners.Length; i++)
                corners[i] = Vector3.TransformCoordinate(corners[i], m);
            return FromPoints(corners);
        }

        public static BoundingBox ScaleFromCenter(BoundingBox box, float scale)
        {
            Vector3 center = box.Center;
            // Example: box 0..4 with scale 2 gives center 2, half-size 4 and result -2..6; a
            // negative scale leaves Minimum above Maximum.
            Vector3 half = box.Size * (0.5f * scale);
            return new BoundingBox(center - half, center + half);
        }

        public static bool operator ==(BoundingBox a, BoundingBox b)
        {
            // Exact float comparison with no tolerance; Equals routes here too.
            return a.Minimum == b.Minimum && a.Maximum == b.Maximum;
        }

        public static bool operator !=(BoundingBox a, BoundingBox b)
        {
            return !(a == b);
        }

        public bool Equals(BoundingBox other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is BoundingBox && Equals((BoundingBox)obj);
        }

        public override int GetHashCode()
        {
            return Minimum.GetHashCode() ^ (Maximum.GetHashCode() << 3);
        }
    }
}
