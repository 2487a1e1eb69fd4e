using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// The unit cube [0, 1]^3 that a volume is drawn into; its ToParentTransform scales it to the
	/// volume's size. Slices are cut through it in its own (texture) coordinates.
	/// </summary>
	public class Cube : DummyModel
	{
		static readonly Vector3[] Corners = {
			new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f),
			new Vector3(0f, 0f, 1f), new Vector3(1f, 0f, 1f), new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f)
		};

		// Corner index pairs of the 12 edges.
		static readonly int[,] Edges = {
			{ 0, 1 }, { 2, 3 }, { 4, 5 }, { 6, 7 },
			{ 0, 2 }, { 1, 3 }, { 4, 6 }, { 5, 7 },
			{ 0, 4 }, { 1, 5 }, { 2, 6 }, { 3, 7 }
		};

		public override string Name
		{
			get { return "Cube"; }
		}

		public override BoundingBox? WorldBoundingBox
		{
			get { return BoundingBox.FromPoints(Corners.Select(c => Vector3.TransformCoordinate(c, ToWorldTransform))); }
		}

		public bool Contains(Vector3 worldCoord)
		{
			Vector3 p = Vector3.TransformCoordinate(worldCoord, FromWorldTransform);
			return p.X >= 0f && p.X <= 1f && p.Y >= 0f && p.Y <= 1f && p.Z >= 0f && p.Z <= 1f;
		}

		/// <summary>
		/// The corner (in cube coordinates) that lies farthest along the camera's view direction.
		/// </summary>
		public Vector3 PointFurthestFromCamera(ICamera camera)
		{
			return Corners.OrderByDescending(c => Vector3.Dot(Vector3.TransformCoordinate(c, ToWorldTransform), camera.CameraForward)).First();
		}

		/// <summary>
		/// The polygon where a plane (in cube coordinates) cuts the cube, its points in order around
		/// the polygon so it can be drawn as a fan. Null when the plane misses the cube.
		/// </summary>
		public Vector3[] GetIntersectionWithPlane(Plane plane)
		{
			var points = new List<Vector3>();
			for (int i = 0; i < 12; i++)
			{
				Vector3 a = Corners[Edges[i, 0]];
				Vector3 b = Corners[Edges[i, 1]];
				float da = Plane.DotCoordinate(plane, a);
				float db = Plane.DotCoordinate(plane, b);
				if ((da > 0f && db > 0f) || (da < 0f && db < 0f) || da == db)
					continue;
				Vector3 p = a + (b - a) * (da / (da - db));
				if (!points.Any(q => (q - p).Length < 1e-5f))
					points.Add(p);
			}
			if (points.Count == 0)
				return null;

			Vector3 center = points.Aggregate(Vector3.Zero, (s, p) => s + p) * (1f / points.Count);
			Vector3 u = Vector3.Normalize(points[0] - center);
			Vector3 v = Vector3.Cross(plane.Normal, u);
			return points.OrderBy(p => Math.Atan2(Vector3.Dot(p - center, v), Vector3.Dot(p - center, u))).ToArray();
		}
	}
}
