/*
 * Holds a sphere as a center and radius. Its point test compares squared distance with the squared
 * radius, so points exactly on the surface count as contained and no square root is taken.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center; Radius = radius;
        }

        public static ContainmentType Contains(BoundingSphere sphere, Vector3 point)
        {
            return Vector3.DistanceSquared(point, sphere.Center) <= sphere.Radius * sphere.Radius
                       ? ContainmentType.Contains
                       : ContainmentType.Disjoint;
        }
    }
}
