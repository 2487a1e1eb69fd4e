/*
 * Checks the Graphics math types against hand-worked results: matrix inversion and composition
 * order, perspective division, ray–plane hits, plane transforms, box containment, and lines cut
 * from planes. Near compares vectors within 1e-4 and puts both values in the failure message.
 */
using System;
using Meltavex.PACS.Graphics;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class MathTests
    {
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(expected.EqualsAlmost(actual, 1e-4f), expected + " != " + actual);
        }

        [Fact]
        public void MatrixTimesItsInverseIsIdentity()
        {
            // Rotation, non-uniform scaling and translation are combined, so the inverse has to
            // undo all three. Each of the 16 entries is then compared to 4 decimal places.
            Matrix m = Matrix.RotationAxis(new Vector3(1, 2, 3), 0.7f) * Matrix.Scaling(2, 3, 4) * Matrix.Translation(5, -6, 7);

            float[] product = (m * Matrix.Invert(m)).ToArray();
            float[] identity = Matrix.Identity.ToArray();

            for (int i = 0; i < 16; i++)
                Assert.Equal(identity[i], product[i], 4);
        }

        [Fact]
        public void TransformCoordinateAppliesLeftMatrixFirstAndDividesByW()
        {
            // Trace: (1, 2, 3) scaled by 2 gives (2, 4, 6), then translation by 1 in x gives (3,
            // 4, 6). Translating first would give (4, 4, 6), so the result proves the left matrix
            // is applied first.
            Near(new Vector3(3, 4, 6), Vector3.TransformCoordinate(new Vector3(1, 2, 3), Matrix.Scaling(2, 2, 2) * Matrix.Translation(1, 0, 0)));

            Matrix perspective = Matrix.Identity;
            perspective.M34 = 1; // w becomes z
            perspective.M44 = 0;
            // With w set to z = 2, dividing (1, 2, 2) by w gives (0.5, 1, 1).
            Near(new Vector3(0.5f, 1, 1), Vector3.TransformCoordinate(new Vector3(1, 2, 2), perspective));
        }

        [Fact]
        public void RayMeetsPlaneInFrontOnly()
        {
            var plane = new Plane(new Vector3(0, 0, 5), Vector3.UnitZ);
            Vector3 hit;

            // The ray starts at z = 0 and heads along +Z, so it meets the plane z = 5 at (1, 1,
            // 5). A ray heading along −Z points away from the plane, and a ray along X runs
            // parallel to it, so neither hits.
            Assert.True(Ray.Intersects(new Ray(new Vector3(1, 1, 0), Vector3.UnitZ), plane, out hit));
            Near(new Vector3(1, 1, 5), hit);
            Assert.False(Ray.Intersects(new Ray(Vector3.Zero, -Vector3.UnitZ), plane, out hit));
            Assert.False(Ray.Intersects(new Ray(Vector3.Zero, Vector3.UnitX), plane, out hit));
        }

        [Fact]
        public void PlaneTransformKeepsTransformedPointsOnIt()
        {
            var plane = new Plane(new Vector3(1, 2, 3), Vector3.Normalize(new Vector3(1, 1, 0)));
            Matrix m = Matrix.Scaling(1, 4, 2) * Matrix.RotationZ(0.3f) * Matrix.Translation(3, 0, -1);
            // ProjectVector moves the point onto the plane, where DotCoordinate is 0. After
            // transforming both the plane and the point by m, the point must still lie on the
            // transformed plane.
            Vector3 onPlane = Plane.ProjectVector(plane, new Vector3(7, -2, 9));

            Assert.Equal(0f, Plane.DotCoordinate(plane, onPlane), 4);
            Assert.Equal(0f, Plane.DotCoordinate(Plane.Transform(plane, m), Vector3.TransformCoordinate(onPlane, m)), 3);
        }

        [Fact]
        public void BoundingBoxContainment()
        {
            var box = new BoundingBox(Vector3.Zero, new Vector3(10, 10, 10));

            // The box spans 0..10 on each axis. The point (5, 11, 5) lies past it in y, and the
            // radius-2 sphere at the centre fits fully inside.
            Assert.Equal(ContainmentType.Contains, BoundingBox.Contains(box, new Vector3(5, 5, 5)));
            Assert.Equal(ContainmentType.Disjoint, BoundingBox.Contains(box, new Vector3(5, 11, 5)));
            Assert.Equal(ContainmentType.Contains, BoundingBox.Contains(box, new BoundingSphere(new Vector3(5, 5, 5), 2)));
            // A sphere centred on the x = 0 face pokes out of the box, so it only intersects.
            Assert.Equal(ContainmentType.Intersects, BoundingBox.Contains(box, new BoundingSphere(new Vector3(0, 5, 5), 2)));
            Assert.Equal(PlaneIntersectionType.Intersecting, BoundingBox.Intersects(box, new Plane(new Vector3(5, 5, 5), Vector3.UnitY)));
            // The plane y = 20 has a +Y normal, and the whole box lies on its negative side.
            Assert.Equal(PlaneIntersectionType.Back, BoundingBox.Intersects(box, new Plane(new Vector3(0, 20, 0), Vector3.UnitY)));
        }

        [Fact]
        public void TwoPlanesMeetInALineThatClipsToASegment()
        {
            // The planes y = 2 and z = 3 meet in a line along X. The two clips keep x between 0
            // and 4, using normals that face into that span.
            Line line = Line.FromPlanesIntersection(new Plane(new Vector3(0, 2, 0), Vector3.UnitY), new Plane(new Vector3(0, 0, 3), Vector3.UnitZ));
            line = Line.Clip(line, new Plane(Vector3.Zero, Vector3.UnitX));
            line = Line.Clip(line, new Plane(new Vector3(4, 0, 0), -Vector3.UnitX));

            Assert.Equal(LineType.Segment, line.Type);
            Assert.Equal(0f, Line.Distance(line, new Vector3(2, 2, 3)), 4);
            // The point (5, 2, 3) lies 1 past the end at x = 4; a distance of 1 rather than 0
            // shows the line became a segment.
            Assert.Equal(1f, Line.Distance(line, new Vector3(5, 2, 3)), 4);
            // Both planes have the normal UnitZ, so they are parallel and yield an empty line.
            Assert.True(Line.FromPlanesIntersection(new Plane(Vector3.UnitZ, 0), new Plane(Vector3.UnitZ, 4)).IsEmpty);
        }
    }
}
