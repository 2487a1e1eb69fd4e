using System;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// The half line Position + t * Direction, t >= 0.
    /// </summary>
    [Serializable]
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position; Direction = direction;
        }

        /// <summary>
        /// distance is the t where the ray meets the plane; false when parallel or behind.
        /// </summary>
        public static bool Intersects(Ray ray, Plane plane, out float distance)
        {
            float denominator = Vector3.Dot(plane.Normal, ray.Direction);
            if (Math.Abs(denominator) < 1e-12f)
            {
                distance = 0;
                return false;
            }
            distance = -Plane.DotCoordinate(plane, ray.Position) / denominator;
            if (distance < 0)
            {
                distance = 0;
                return false;
            }
            return true;
        }

        public static bool Intersects(Ray ray, Plane plane, out Vector3 point)
        {
            float distance;
            bool hit = Intersects(ray, plane, out distance);
            point = hit ? ray.Position + ray.Direction * distance : Vector3.Zero;
            return hit;
        }

        /// <summary>
        /// The slab test: distance is the t where the ray enters the box (0 when it starts inside).
        /// </summary>
        public static bool Intersects(Ray ray, BoundingBox box, out float distance)
        {
            float tmin = 0, tmax = float.MaxValue;
            float[] p = { ray.Position.X, ray.Position.Y, ray.Position.Z };
            float[] d = { ray.Direction.X, ray.Direction.Y, ray.Direction.Z };
            float[] min = { box.Minimum.X, box.Minimum.Y, box.Minimum.Z };
            float[] max = { box.Maximum.X, box.Maximum.Y, box.Maximum.Z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (p[i] < min[i] || p[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - p[i]) / d[i], t2 = (max[i] - p[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                    return false;
            }
            distance = tmin;
            return true;
        }

        /// <summary>
        /// distance is the t where the ray enters the sphere (0 when it starts inside).
        /// </summary>
        public static bool Intersects(Ray ray, BoundingSphere sphere, out float distance)
        {
            Vector3 m = ray.Position - sphere.Center;
            float a = ray.Direction.LengthSquared;
            float b = Vector3.Dot(m, ray.Direction);
            float c = m.LengthSquared - sphere.Radius * sphere.Radius;
            distance = 0;
            if (c <= 0)
                return true;
            float discriminant = b * b - a * c;
            if (b > 0 || discriminant < 0 || a == 0)
                return false;
            distance = (-b - (float)Math.Sqrt(discriminant)) / a;
            return true;
        }

        /// <summary>
        /// The distance from the point to the ray's line.
        /// </summary>
        public static float Distance(Ray ray, Vector3 point)
        {
            Vector3 d = Vector3.Normalize(ray.Direction);
            Vector3 v = point - ray.Position;
            return (v - d * Vector3.Dot(v, d)).Length;
        }

        /// <summary>
        /// Both ends through the full transform, so the ray keeps pointing at the same points even
        /// under a projection.
        /// </summary>
        public static Ray TransformDirected(Ray ray, Matrix m)
        {
            Vector3 position = Vector3.TransformCoordinate(ray.Position, m);
            Vector3 ahead = Vector3.TransformCoordinate(ray.Position + ray.Direction, m);
            return new Ray(position, ahead - position);
        }

        /// <summary>
        /// The position as a point, the direction through the 3x3 only.
        /// </summary>
        public static Ray TransformNormal(Ray ray, Matrix m)
        {
            return new Ray(Vector3.TransformCoordinate(ray.Position, m), Vector3.TransformNormal(ray.Direction, m));
        }
    }
}
