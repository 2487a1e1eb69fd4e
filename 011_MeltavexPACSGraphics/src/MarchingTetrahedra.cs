/*
 * Turns the corners of one cube of volume data into isosurface triangles by splitting the cube
 * into six tetrahedra and polygonizing each one on its own. GetTriangles walks a fixed table of
 * corner quadruples and passes each to FromTetrahedra. FromTetrahedra classifies the four corners
 * with the IsInside test and picks triangles from a case table, placing their points with
 * VertexInterpolation. Both methods are lazy iterators, so nothing is tested or interpolated until
 * a caller enumerates the result.
 */
namespace Meltavex.PACS.Graphics
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Polygonize function for Marching Tetrahedra isosurface extraction
    /// </summary>
    public class MarchingTetrahedra : PolygonizerBase
    {
        /// <summary>
        /// The isolevel defaults to 0.5 when omitted, and both arguments go straight to the base
        /// constructor.
        /// </summary>
        public MarchingTetrahedra(BitStream bits, float isolevel = 0.5f)
            : base(bits, isolevel)
        {
        }

        /// <summary>
        /// Find the isosurface, which is triangles based on data inside cube
        /// </summary>
        /// <param name="v">Cube vertices (in 3d)</param>
        /// <returns>List of cube faces (each face is set of 3 corners)</returns>
        public IEnumerable<Tuple<Vector3, Vector3, Vector3>> GetTriangles(Vector3s v)
        {
            // All six quadruples in _tetrahedra contain corners 2 and 4, so the tetrahedra fan
            // around that edge and together use every corner from 0 to 7. Each tetrahedron gives
            // zero to two triangles, so one cube yields at most twelve, in table order.
            foreach (int[] vertices in _tetrahedra)
            {
                // Each tetrahedron is classified separately, so a cube corner shared by several
                // quadruples is tested again for each one.
                foreach (var triangle in FromTetrahedra(v, vertices))
                {
                    // Passing triangles straight through keeps enumeration lazy, so a caller that
                    // stops early never evaluates the remaining tetrahedra.
                    yield return triangle;
                }
            }
        }

        /// <summary>
        /// Tetrahedra vertices
        /// </summary>
        private static int[][] _tetrahedra = new int[][]
        {
            new int[] { 0, 2, 3, 4 },
            new int[] { 2, 3, 4, 7 },
            new int[] { 0, 1, 2, 4 },
            new int[] { 2, 4, 6, 7 },
            new int[] { 1, 2, 4, 5 },
            new int[] { 2, 4, 5, 6 }
        };

        /// <summary>
        /// Check for triangles in 3D cube defined by tetrahedra
        /// </summary>
        /// <param name="v">Cube vertices (in 3d)</param>
        /// <param name="vertices">Tetrahedra vertices</param>
        /// <returns>List of cube faces (each face is set of 3 corners)</returns>
        protected IEnumerable<Tuple<Vector3, Vector3, Vector3>> FromTetrahedra(Vector3s v, int[] vertices)
        {
            // Bit i is set when the corner at position i of the quadruple is inside, giving a mask
            // from 0 to 15. For example, for {0, 2, 3, 4} with only corners 0 and 3 inside, bits 0
            // and 2 give 1 | 4 = 5.
            int tetrahedraIndex = 0;

            for (int i = 0; i < vertices.Length; i++)
            {
                if (IsInside(v, vertices[i]))
                {
                    tetrahedraIndex |= 1 << i;
                }
            }

            // The surface crosses exactly the edges that join an inside corner to an outside one,
            // and each case lists those edges by these four corners.
            int i1 = vertices[0];
            int i2 = vertices[1];
            int i3 = vertices[2];
            int i4 = vertices[3];

            // Masks 1, 2, 4 and 8 have one corner inside, and masks 7, 11, 13 and 14 have one
            // corner outside. Each of these gives one triangle on the three edges at the lone
            // corner. Masks 3, 5, 6, 9, 10 and 12 cut four edges and give a quad split into two
            // triangles.
            switch (tetrahedraIndex)
            {
                // All corners are outside, so the surface misses this tetrahedron.
                case 0: break;
                case 1:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i1, i2),
                        VertexInterpolation(v, i1, i3),
                        VertexInterpolation(v, i1, i4)
                    );
                    break;
                case 2:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i2, i1),
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i2, i3)
                    );
                    break;
                case 3:
                {
                    // Here i1 and i2 are inside. The quad on edges i1-i3, i1-i4, i2-i3 and i2-i4
                    // is split along the diagonal from the i2-i4 point to the i1-i3 point.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i1, i3),
                        VertexInterpolation(v, i1, i4)
                    );

                    yield return face;
                    // Reusing face.Item1 and face.Item2 makes both halves share the same diagonal
                    // points instead of recomputing them.
                    yield return Tuple.Create(
                        face.Item1,
                        VertexInterpolation(v, i2, i3),
                        face.Item2
                    );
                    break;
                }
                case 4:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i3, i1),
                        VertexInterpolation(v, i3, i2),
                        VertexInterpolation(v, i3, i4)
                    );
                    break;
                case 5:
                {
                    // Here i1 and i3 are inside, and the diagonal runs from the i1-i2 point to the
                    // i3-i4 point.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i1, i2),
                        VertexInterpolation(v, i3, i4),
                        VertexInterpolation(v, i1, i4)
                    );

                    yield return face;
                    yield return Tuple.Create(
                        face.Item1,
                        VertexInterpolation(v, i2, i3),
                        face.Item2
                    );
                    break;
                }
                case 6:
                {
                    // Here i2 and i3 are inside, and the shared diagonal is face.Item1 to
                    // face.Item3.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i1, i2),
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i3, i4)
                    );

                    yield return face;
                    yield return Tuple.Create(
                        face.Item3,
                        VertexInterpolation(v, i1, i3),
                        face.Item1
                    );
                    break;
                }
                // Only i4 is outside. This uses the same three points as case 8 with the first two
                // swapped, which reverses their cyclic order.
                case 7:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i4, i3),
                        VertexInterpolation(v, i4, i1),
                        VertexInterpolation(v, i4, i2)
                    );
                    break;
                case 8:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i4, i1),
                        VertexInterpolation(v, i4, i3),
                        VertexInterpolation(v, i4, i2)
                    );
                    break;
                case 9:
                {
                    // This is the complement of case 6, using the same four edge points and the
                    // same diagonal.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i3, i4),
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i1, i2)
                    );

                    yield return face;
                    yield return Tuple.Create(
                        face.Item3,
                        VertexInterpolation(v, i1, i3),
                        face.Item1
                    );
                    break;
                }
                case 10:
                {
                    // This is the complement of case 5, built from the same four edge points.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i3, i4),
                        VertexInterpolation(v, i1, i2),
                        VertexInterpolation(v, i1, i4)
                    );

                    yield return face;
                    yield return Tuple.Create(
                        face.Item1,
                        VertexInterpolation(v, i2, i3),
                        face.Item2
                    );
                    break;
                }
                // Since 11 = 1 + 2 + 8, i3 is the lone outside corner.
                case 11:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i3, i2),
                        VertexInterpolation(v, i3, i1),
                        VertexInterpolation(v, i3, i4)
                    );
                    break;
                case 12:
                {
                    // This is the complement of case 3, using the same four edge points.
                    Tuple<Vector3, Vector3, Vector3> face = Tuple.Create(
                        VertexInterpolation(v, i1, i3),
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i1, i4)
                    );

                    yield return face;
                    yield return Tuple.Create(
                        face.Item1,
                        VertexInterpolation(v, i2, i3),
                        face.Item2
                    );
                    break;
                }
                // Since 13 = 1 + 4 + 8, i2 is left outside, and the points match case 2 with the
                // first two swapped.
                case 13:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i2, i4),
                        VertexInterpolation(v, i2, i1),
                        VertexInterpolation(v, i2, i3)
                    );
                    break;
                // Only i1 is outside. Mask 15, with all corners inside, has no label and so yields
                // nothing.
                case 14:
                    yield return Tuple.Create(
                        VertexInterpolation(v, i1, i3),
                        VertexInterpolation(v, i1, i2),
                        VertexInterpolation(v, i1, i4)
                    );
                    break;
            }
        }
    }
}
