/*
 * A mutable three-component float vector. Dot, cross, add, subtract and scale each return a new
 * vector and leave the operands unchanged. Equality is available both exact and approximate.
 */
using System;
using Meltavex.PACS.Graphics;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class Vector3D
    {
        public float x;
        public float y;
        public float z;

        public Vector3D()
        { }

        public Vector3D(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float Dot(Vector3D v)
        {
            return x * v.x + y * v.y + z * v.z;
        }

        /// <summary>
        /// Cross product from the component formula; for example (1, 0, 0) crossed with (0, 1, 0)
        /// gives (0, 0, 1).
        /// </summary>
        public Vector3D Cross(Vector3D v)
        {
            return new Vector3D(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        }

        public Vector3D Add(Vector3D v)
        {
            return new Vector3D(x + v.x, y + v.y, z + v.z);
        }

        public Vector3D Subtract(Vector3D v)
        {
            return new Vector3D(x - v.x, y - v.y, z - v.z);
        }

        public Vector3D ScalarMultiply(float scalar)
        {
            return new Vector3D(x * scalar, y * scalar, z * scalar);
        }

        public float Magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>
        /// Loose comparison: each component must differ by strictly less than 1. So (0, 0, 0)
        /// matches (0.9, 0.9, 0.9) but not (1, 0, 0).
        /// </summary>
        public bool AlmostEquals(Vector3D v)
        {
            return Math.Abs(x - v.x) < 1 && Math.Abs(y - v.y) < 1 && Math.Abs(z - v.z) < 1;
        }

        /// <summary>
        /// Two null references are equal and one null is not; otherwise every component must match
        /// exactly.
        /// </summary>
        public static bool operator ==(Vector3D v1, Vector3D v2)
        {
            if (((object)v1) == null && ((object)v2) == null) return true;
            if (((object)v1) == null || ((object)v2) == null) return false;
            
            return v1.x == v2.x && v1.y == v2.y && v1.z == v2.z;
        }

        public static bool operator !=(Vector3D v1, Vector3D v2)
        {
            return !(v1 == v2);
        }

        public override bool Equals(object obj)
        {
            // The cast throws for an object that is not a Vector3D; a null obj is compared as null
            // against this instance and gives false.
            return this == (Vector3D)obj;
        }

        public override int GetHashCode()
        {
            // Truncated sum of the components, so (1.5, 2.5, 0) gives 4; vectors that are equal
            // under == always share the same hash.
            return (int)(x + y + z);
        }
    }
}
