/*
 * Tests SplineCatmullRom: its length, moving along it by distance, open versus closed control
 * points, and thinning a drawn polyline into control points.
 */
using System.Collections.Generic;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using Xunit;

namespace Meltavex.Tests.Graphics
{
    public class SplineCatmullRomTests
    {
        [Fact]
        public void LengthAndMoveAlongFollowTheCurve()
        {
            // Evenly spaced points on a line: the curve is the line, 30 long.
            var spline = new SplineCatmullRom<Vector3>();
            // With true, the four points give three segments, so the curve runs from the first
            // point to the last.
            spline.SetControlPoints(new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0) }, true);

            Assert.Equal(3, spline.SegmentCount);
            Assert.Equal(30f, spline.TotalLength, 2);
            // Because the points lie evenly on a straight line, moving 15 from the start lands at
            // x = 15, and the length measured back to that location is also 15.
            SplineLocation middle = spline.MoveAlong(new SplineLocation(0, 0), 15f);
            Assert.Equal(15f, spline.GetPosition(middle).X, 1);
            Assert.Equal(15f, spline.GetLengthAtLocation(middle), 1);
            // Moving past the end stops at the end.
            Assert.Equal(30f, spline.GetPosition(spline.MoveAlong(middle, 100f)).X, 2);
        }

        [Fact]
        public void OpenSplineWithoutEndPointsUsesThemAsTangentsOnly()
        {
            var spline = new SplineCatmullRom<Vector2>();
            // Without the flag, these three points leave the spline not Valid.
            spline.SetControlPoints(new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 0) });
            Assert.False(spline.Valid);

            // Closing the spline wraps the last point back to the first, so three points give
            // three segments. Segment 0 ends at t = 1 on the second point, (10, 0).
            spline.Closed = true;
            Assert.Equal(3, spline.SegmentCount);
            Assert.Equal(new Vector2(10, 0), spline.GetSegment(0).GetPoint(1f));
        }

        [Fact]
        public void ApproximationKeepsCornersAndSpacedPoints()
        {
            // An L drawn with 1-unit steps: 20 right, then 20 up.
            var drawn = new List<Vector3>();
            for (int x = 0; x <= 20; x++) drawn.Add(new Vector3(x, 0, 0));
            for (int y = 1; y <= 20; y++) drawn.Add(new Vector3(20, y, 0));

            var spline = new SplineCatmullRom<Vector3>();
            // Trace for a spacing of 5: the first leg keeps x = 0, 5, 10, 15 and the corner at 20
            // (5 points). The turn adds (20, 1), and the second leg adds y = 5, 10, 15, 20 (4
            // points), making 10 in all.
            spline.SetControlPointsWithApproximation(drawn, 5f, SplineSmoothingType.CurvatureSinc | SplineSmoothingType.Distance, 0.22f);

            Assert.Equal(new Vector3(0, 0, 0), spline.ControlPoints[0]);
            Assert.Equal(new Vector3(20, 20, 0), spline.ControlPoints[spline.ControlPoints.Count - 1]);
            Assert.Contains(new Vector3(20, 0, 0), spline.ControlPoints);
            // Every 5 units on each leg, plus the first point after the turn.
            Assert.Equal(10, spline.ControlPoints.Count);
            Assert.Contains(new Vector3(20, 1, 0), spline.ControlPoints);
        }
    }
}
