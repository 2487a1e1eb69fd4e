using System.Linq;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Provides information about the distance from a point in 3D space
    /// to a marching-cubes surface.
    /// </summary>
    [DebuggerDisplay("({Closest.X},{Closest.Y},{Closest.Z}) : {DistanceSq}")]
    public struct DistanceInfo
    {
        /// <summary>
        /// Returns true when this instance represents
        /// an invalid DistanceInfo.
        /// </summary>
        public bool IsEmpty
        {
            // A real entry at distance zero from the origin is indistinguishable from the default
            // value.
            get
            {
                return DistanceSq == 0 && Closest.X == 0 && Closest.Y == 0 && Closest.Z == 0;
            }
        }
        /// <summary>
        /// Returns the squared distance from the point in 3D space
        /// to a marching-cubes surface.
        /// </summary>
        public ushort DistanceSq;

        /// <summary>
        /// Returns the closest 3D point to the marching-cubes
        /// surface boundary.
        /// </summary>
        public Vector3s Closest;
    }

    [DebuggerDisplay("({ParentOffset.X},{ParentOffset.Y},{ParentOffset.Z}) : {Distance}")]
    public struct PathInfo
    {
        public float Distance;

        public Vector3b ParentOffset;
        public int Step;

        /// <summary>
        /// Applies the stored signed offset to v in place on the copy and returns it.
        /// </summary>
        public Vector3s GetParent(Vector3s v)
        {
            v.X += ParentOffset.X;
            v.Y += ParentOffset.Y;
            v.Z += ParentOffset.Z;
            return v;
        }

        public bool IsEmpty
        {
            get
            {
                // Every field must be zero, matching a default-constructed struct.
                return Step == 0 && Distance == 0 && ParentOffset.X == 0 && ParentOffset.Y == 0 && ParentOffset.Z == 0;
            }
        }
    }
}
