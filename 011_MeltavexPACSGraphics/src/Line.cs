using System;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The points Position + t * Direction for MinT &lt;= t &lt;= MaxT: a full line, a ray
    /// (t from 0) or a segment (t from 0 to 1). Empty has MinT above MaxT.
    /// </summary>
    [Serializable]
    public struct Line
    {
        public Vector3 Position;
        public Vector3 Direction;
        public float MinT;
        public float MaxT;

        public Line(Vector3 position, Vector3 direction, float minT, float maxT)
        {
            Position = position; Direction = direction; MinT = minT; MaxT = maxT;
        }

        public static Line Empty
        {
            get { return new Line(Vector3.Zero, Vector3.Zero, 1, 0); }
        }

        public bool IsEmpty
        {
            get { return MinT > MaxT; }
        }

        public LineType Type
        {
            get
            {
                if (IsEmpty)
                    return LineType.Empty;
                if (float.IsInfinity(MinT) && float.IsInfinity(MaxT))
                    return LineType.Line;
                if (float.IsInfinity(MinT) || float.IsInfinity(MaxT))
                    return LineType.Ray;
                return LineType.Segment;
            }
        }

        /// <summary>
        /// The start of a segment or ray; for a full line, Position.
        /// </summary>
        public Vector3 Point1
        {
            get { return float.IsInfinity(MinT) ? Position : GetPoint(MinT); }
        }

        /// <summary>
        /// The end of a segment; otherwise one Direction further on from Point1.
        /// </summary>
        public Vector3 Point2
        {
            get { return float.IsInfinity(MaxT) ? Point1 + Direction : GetPoint(MaxT); }
        }

        /// <summary>
        /// Halfway between Point1 and Point2, the middle of a segment.
        /// </summary>
        public Vector3 Center
        {
            get { return (Point1 + Point2) * 0.5f; }
        }

        public Vector3 GetPoint(float t)
        {
            return Position + Direction * t;
        }

        public static Line NewLine(Vector3 position, Vector3 direction)
        {
            return new Line(position, direction, float.NegativeInfinity, float.PositiveInfinity);
        }

        public static Line NewRay(Vector3 position, Vector3 direction)
        {
            return new Line(position, direction, 0, float.PositiveInfinity);
        }

        public static Line NewSegment(Vector3 start, Vector3 end)
        {
            return new Line(start, end - start, 0, 1);
        }

        private float Clamp(float t)
        {
            return Math.Max(MinT, Math.Min(MaxT, t));
        }

        /// <summary>
        /// The line where two planes meet; Empty when they are parallel.
        /// </summary>
        public static Line FromPlanesIntersection(Plane a, Plane b)
        {
            Vector3 direction = Vector3.Cross(a.Normal, b.Normal);
            float lengthSquared = direction.LengthSquared;
            if (lengthSquared < 1e-12f)
                return Empty;
            Vector3 point = Vector3.Cross(a.Normal * b.D - b.Normal * a.D, direction) / lengthSquared;
            return NewLine(point, direction);
        }

        /// <summary>
        /// Where the line meets the plane; false when it runs parallel or the crossing lies outside
        /// the line's range.
        /// </summary>
        public static bool Intersects(Line line, Plane plane, out Vector3 point)
        {
            float denominator = Vector3.Dot(plane.Normal, line.Direction);
            point = Vector3.Zero;
            if (line.IsEmpty || Math.Abs(denominator) < 1e-12f)
                return false;
            float t = -Plane.DotCoordinate(plane, line.Position) / denominator;
            if (t < line.MinT || t > line.MaxT)
                return false;
            point = line.GetPoint(t);
            return true;
        }

        /// <summary>
        /// The part of the line on the plane's front side (where DotCoordinate >= 0).
        /// </summary>
        public static Line Clip(Line line, Plane plane)
        {
            if (line.IsEmpty)
                return line;
            float d0 = Plane.DotCoordinate(plane, line.Position);
            float dd = Vector3.Dot(plane.Normal, line.Direction);
            if (dd == 0)
                return d0 >= 0 ? line : Empty;
            float t = -d0 / dd;
            if (dd > 0)
                line.MinT = Math.Max(line.MinT, t);
            else
                line.MaxT = Math.Min(line.MaxT, t);
            return line.IsEmpty ? Empty : line;
        }

        /// <summary>
        /// The distance from the point to the nearest point of the line.
        /// </summary>
        public static float Distance(Line line, Vector3 point)
        {
            float lengthSquared = line.Direction.LengthSquared;
            float t = lengthSquared == 0 ? 0 : Vector3.Dot(point - line.Position, line.Direction) / lengthSquared;
            return Vector3.Distance(line.GetPoint(line.Clamp(t)), point);
        }

        public static float Distance(Line a, Line b)
        {
            float t;
            Vector3 p;
            return Distance(a, b, out t, out p);
        }

        public static float Distance(Line line, Ray ray)
        {
            return Distance(line, NewRay(ray.Position, ray.Direction));
        }

        /// <summary>
        /// The least distance between the two lines within their ranges; t and point give the
        /// nearest place on the first line.
        /// </summary>
        public static float Distance(Line a, Line b, out float t, out Vector3 point)
        {
            Vector3 r = a.Position - b.Position;
            float aa = Vector3.Dot(a.Direction, a.Direction);
            float bb = Vector3.Dot(b.Direction, b.Direction);
            float ab = Vector3.Dot(a.Direction, b.Direction);
            float ar = Vector3.Dot(a.Direction, r);
            float br = Vector3.Dot(b.Direction, r);
            float denominator = aa * bb - ab * ab;
            float s = denominator > 1e-12f ? (ab * br - bb * ar) / denominator : 0;
            s = a.Clamp(s);
            float u = bb == 0 ? 0 : b.Clamp((ab * s + br) / bb);
            // u is clamped to b's range, so s is found again for that u.
            s = aa == 0 ? a.Clamp(0) : a.Clamp((ab * u - ar) / aa);
            t = s;
            point = a.GetPoint(s);
            return Vector3.Distance(point, b.GetPoint(u));
        }
    }
}
