using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Builds thick lines as triangles facing the viewer: each segment becomes a quad of the given
	/// width, across the segment and across the view direction.
	/// </summary>
	public static class ThickLine
	{
		/// <summary>
		/// Number of triangles in a full round cap or join.
		/// </summary>
		private const int RoundSteps = 12;

		/// <summary>
		/// lineType LineStrip joins the points in order; LineList takes them in pairs. endCap closes
		/// the two ends and midCap the joins between strip segments: Polygon with a round cap,
		/// Point with a pointed cap (ends) or a filled corner (joins), None leaves them open.
		/// </summary>
		public static LineParts CreateThickLine(Vector3[] points, float thickness, DrawingType lineType, ThickLineCaps endCap, ThickLineCaps midCap, Vector3 viewDirection)
		{
			var parts = new LineParts();
			float half = thickness / 2f;
			bool isList = lineType == DrawingType.LineList;
			int step = isList ? 2 : 1;

			for (int i = 0; i + 1 < points.Length; i += step)
			{
				Vector3 a = points[i], b = points[i + 1];
				Vector3 side = Side(a, b, viewDirection, half);
				if (side == Vector3.Zero)
					continue;
				AddQuad(parts.Triangles, a + side, a - side, b - side, b + side);

				bool first = i == 0;
				bool last = i + step + 1 >= points.Length;
				if (isList || first)
					AddCap(parts.Triangles, a, a - b, side, endCap);
				if (isList || last)
					AddCap(parts.Triangles, b, b - a, side, endCap);
				if (!isList && !last)
					AddJoin(parts.Triangles, a, b, points[i + 2], side, viewDirection, half, midCap);
			}
			return parts;
		}

		/// <summary>
		/// Half-width offset across segment a-b and the view direction; zero for a segment of no
		/// length or one along the view direction.
		/// </summary>
		private static Vector3 Side(Vector3 a, Vector3 b, Vector3 viewDirection, float half)
		{
			Vector3 across = Vector3.Cross(b - a, viewDirection);
			if (across.Length < 1e-6f)
				return Vector3.Zero;
			return Vector3.Normalize(across) * half;
		}

		private static void AddQuad(List<Vector3> triangles, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			triangles.Add(p0); triangles.Add(p1); triangles.Add(p2);
			triangles.Add(p0); triangles.Add(p2); triangles.Add(p3);
		}

		/// <summary>
		/// Closes the end at p; outward points away from the line.
		/// </summary>
		private static void AddCap(List<Vector3> triangles, Vector3 p, Vector3 outward, Vector3 side, ThickLineCaps cap)
		{
			if (cap == ThickLineCaps.None || outward.Length < 1e-6f)
				return;
			Vector3 forward = Vector3.Normalize(outward) * side.Length;
			if (cap == ThickLineCaps.Point)
			{
				triangles.Add(p + side); triangles.Add(p + forward); triangles.Add(p - side);
				return;
			}
			// A half disc from +side round through forward to -side.
			int steps = RoundSteps / 2;
			for (int k = 0; k < steps; k++)
			{
				triangles.Add(p);
				triangles.Add(Round(p, side, forward, Math.PI * k / steps));
				triangles.Add(Round(p, side, forward, Math.PI * (k + 1) / steps));
			}
		}

		/// <summary>
		/// Fills the gap at b between segment a-b and segment b-c.
		/// </summary>
		private static void AddJoin(List<Vector3> triangles, Vector3 a, Vector3 b, Vector3 c, Vector3 side, Vector3 viewDirection, float half, ThickLineCaps cap)
		{
			if (cap == ThickLineCaps.None)
				return;
			Vector3 nextSide = Side(b, c, viewDirection, half);
			if (nextSide == Vector3.Zero)
				return;
			if (cap == ThickLineCaps.Point)
			{
				// The corners of both quads on each side of b, joined through b.
				triangles.Add(b); triangles.Add(b + side); triangles.Add(b + nextSide);
				triangles.Add(b); triangles.Add(b - side); triangles.Add(b - nextSide);
				return;
			}
			// A full disc at b.
			Vector3 other = Vector3.Normalize(Vector3.Cross(viewDirection, side)) * half;
			for (int k = 0; k < RoundSteps; k++)
			{
				triangles.Add(b);
				triangles.Add(Round(b, side, other, 2 * Math.PI * k / RoundSteps));
				triangles.Add(Round(b, side, other, 2 * Math.PI * (k + 1) / RoundSteps));
			}
		}

		private static Vector3 Round(Vector3 center, Vector3 u, Vector3 v, double angle)
		{
			return center + u * (float)Math.Cos(angle) + v * (float)Math.Sin(angle);
		}
	}
}
