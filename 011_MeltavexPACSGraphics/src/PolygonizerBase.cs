using System;
using System.Drawing;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Base for marching-cubes polygonizers over a bit volume, with cell corners taken relative to
    /// a cell origin.
    /// </summary>
    public class PolygonizerBase
    {
        protected BitStream _bits;
        protected float _isolevel;

        public PolygonizerBase(BitStream bits, float isolevel)
        {
            _bits = bits;
            _isolevel = isolevel;
        }

        protected bool IsInside(Vector3s v, int corner)
        {
            // Corners outside the pixel region count as outside, so surfaces close at the volume
            // border instead of reading past it.
            Vector3s p = v + _corners[corner];
            if (!_bits.PixelRegion.Contains(p))
                return false;
            return _bits[p];
        }

        protected Vector3 VertexInterpolation(Vector3s v, int corner1, int corner2)
        {
            Vector3s p0 = v + _corners[corner1];
            Vector3s p1 = v + _corners[corner2];

            if (Interpolator != null)
                return Interpolator(p0, p1);

            // With no Interpolator, the vertex is the edge midpoint; for example, corners (3,4,5)
            // and (4,4,5) give (3.5,4,5).
            return (Vector3)(p0 + p1) / 2f;
        }

        // Provide a function to do fine grain interpolation along an edge
        // between two grid points, returning the location on that edge.
        // If null, standard midpoint interpolation is performed.
        public Func<Vector3s, Vector3s, Vector3> Interpolator { private get; set; }

        // 8 corners of the marching cube.
        protected static Vector3s[] _corners = new Vector3s[]
        {
            new Vector3s(0, 0, 0),
            new Vector3s(1, 0, 0),
            new Vector3s(1, 1, 0),
            new Vector3s(0, 1, 0),
            new Vector3s(0, 0, 1),
            new Vector3s(1, 0, 1),
            new Vector3s(1, 1, 1),
            new Vector3s(0, 1, 1)
        };
    }
}
