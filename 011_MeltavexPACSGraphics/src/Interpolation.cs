/*
 * Samples 3-D grids stored with x varying fastest (index z*w*h + y*w + x) at integer or fractional
 * coordinates, for both Vector3 and double values. Point lookup clamps each coordinate to the grid
 * edge, so positions outside the grid repeat edge values instead of failing. Trilinear sampling
 * builds on point lookup. Tricubic sampling builds on trilinear by folding four cubic weights per
 * axis into two linear fetches, so one cubic sample costs eight trilinear lookups.
 */
namespace Meltavex.PACS.Graphics
{
	public class Interpolation
	{
		/// <summary>
		/// Clamps each coordinate into [0, size - 1] on its own, so x = -3 reads column 0 and x = w
		/// + 5 reads column w - 1.
		/// </summary>
		public static T SamplePoint<T>(T[] points, int w, int h, int d, int x, int y, int z)
		{
			if (x < 0) x = 0;
			if (y < 0) y = 0;
			if (z < 0) z = 0;
			if (x >= w) x = w - 1;
			if (y >= h) y = h - 1;
			if (z >= d) z = d - 1;
			return points[z * w * h + y * w + x];
		}

		/// <summary>
		/// Rounds to nearest by adding 0.5 and truncating: 2.5 reads index 3 and 2.49 reads index
		/// 2.
		/// </summary>
		public static T SamplePoint<T>(T[] points, int w, int h, int d, float x, float y, float z)
		{
			return SamplePoint(points, w, h, d, (int)(x + .5), (int)(y + .5), (int)(z + .5));
		}

		/// <summary>
		/// Blends along z at the four (x, y) corners, then along y, then along x; partz holds each
		/// axis fraction in turn. x1, y1 and z1 may run past the edge, where the clamp repeats the
		/// last sample.
		/// </summary>
		public static Vector3 SampleTrilinear(Vector3[] points, int w, int h, int d, Vector3 v)
		{
			int x0 = (int)v.X;
			int x1 = x0 + 1;
			int y0 = (int)v.Y;
			int y1 = y0 + 1;
			int z0 = (int)v.Z;
			int z1 = z0 + 1;
			float partz = v.Z - z0;

			var lowy0 = Vector3.Lerp(
				SamplePoint(points, w, h, d, x0, y0, z0),
				SamplePoint(points, w, h, d, x0, y0, z1),
				partz);

			var lowy1 = Vector3.Lerp(
				SamplePoint(points, w, h, d, x0, y1, z0),
				SamplePoint(points, w, h, d, x0, y1, z1),
				partz);

			var highy0 = Vector3.Lerp(
				SamplePoint(points, w, h, d, x1, y0, z0),
				SamplePoint(points, w, h, d, x1, y0, z1),
				partz);

			var highy1 = Vector3.Lerp(
				SamplePoint(points, w, h, d, x1, y1, z0),
				SamplePoint(points, w, h, d, x1, y1, z1),
				partz);

			partz = v.Y - y0;

			var lowx = Vector3.Lerp(lowy0, lowy1, partz);
			var highx = Vector3.Lerp(highy0, highy1, partz);
			partz = v.X - x0;
			return Vector3.Lerp(lowx, highx, partz);
		}

		/// <summary>
		/// Same blend order as the Vector3 overload, using the local Lerp.
		/// </summary>
		public static double SampleTrilinear(double[] points, int w, int h, int d, Vector3 v)
		{
			int x0 = (int)v.X;
			int x1 = x0 + 1;
			int y0 = (int)v.Y;
			int y1 = y0 + 1;
			int z0 = (int)v.Z;
			int z1 = z0 + 1;
			float partz = v.Z - z0;

			var lowy0 = Lerp(
				SamplePoint(points, w, h, d, x0, y0, z0),
				SamplePoint(points, w, h, d, x0, y0, z1),
				partz);

			var lowy1 = Lerp(
				SamplePoint(points, w, h, d, x0, y1, z0),
				SamplePoint(points, w, h, d, x0, y1, z1),
				partz);

			var highy0 = Lerp(
				SamplePoint(points, w, h, d, x1, y0, z0),
				SamplePoint(points, w, h, d, x1, y0, z1),
				partz);

			var highy1 = Lerp(
				SamplePoint(points, w, h, d, x1, y1, z0),
				SamplePoint(points, w, h, d, x1, y1, z1),
				partz);

			partz = v.Y - y0;
			var lowx = Lerp(lowy0, lowy1, partz);
			var highx = Lerp(highy0, highy1, partz);
			partz = v.X - x0;
			return Lerp(lowx, highx, partz);
		}

		/// <summary>
		/// Cubic filter from the (B, C) family; the defaults B = 1, C = 0 give the cubic B-spline.
		/// w0..w3 weight the samples at origin - 1, origin, origin + 1 and origin + 2 on each axis.
		/// g0 = origin - 1 + w1/(w0+w1) is a point where one linear read gives the first weighted
		/// pair, and g1 gives the second pair. At fraction 0 with the defaults the weights are 1/6,
		/// 4/6, 1/6, 0, so g0 = origin - 0.2 and g1 = origin + 1.
		/// </summary>
		public static Vector3 SampleTriCubic(Vector3[] points, int w, int h, int d, Vector3 coord_grid, float B = 1.0f, float C = 0.0f)
		{
			var globalOrigin = Vector3.Floor(coord_grid);
			var od = Vector3.Frac(coord_grid);
			var oneMd = new Vector3(1, 1, 1) - od;
			var oneMd2 = oneMd * oneMd;
			var od2 = od * od;
			Vector3 w0, w1, w2, w3;
			w3 = new Vector3(1, 1, 1);
			w0 = w1 = w2 = w3;
			var od1 = od + 1.0f;
			var onePod = -od + 2.0f;
			w0 = (((-B - 6 * C) * od1 * od1 * od1 + (6 * B + 30 * C) * od1 * od1 - (12 * B + 48 * C) * od1 + (8 * B + 24 * C))) / 6.00f;
			w1 = ((12 - (9.0f * B) - 6 * C) * od * od2 + (-18 + 12 * B + 6 * C) * od2 + (6 - 2 * B)) / 6;
			w2 = ((12 - 9 * B - 6 * C) * oneMd * oneMd2 + (-18 + 12 * B + 6 * C) * oneMd2 + (6 - 2 * B)) / 6;
			w3 = (((-B - 6 * C) * onePod * onePod * onePod + (6 * B + 30 * C) * onePod * onePod - (12 * B + 48 * C) * onePod + (8 * B + 24 * C))) / 6.00f;
			var W012 = w0 + w1;
			var W123 = w2 + w3;
			var g0 = (w1 / W012 - 1 + globalOrigin);
			var g1 = (w3 / W123 + 1 + globalOrigin);
			var pal1Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g0.Y, g0.Z));
			var pal0Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g0.Y, g1.Z));
			var pal2Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g1.Y, g0.Z));
			var pal3Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g1.Y, g1.Z));
			var pal4Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g0.Y, g0.Z));
			var pal5Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g0.Y, g1.Z));
			var pal6Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g1.Y, g0.Z));
			var pal7Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g1.Y, g1.Z));
			// The pairs are merged with weight W012 on the g0 side and 1 - W012 on the g1 side,
			// first along z, then y, then x; this relies on the four weights summing to 1, as they
			// do for this filter family.
			pal1Res = Vector3.Lerp(pal0Res, pal1Res, W012.Z);
			pal2Res = Vector3.Lerp(pal3Res, pal2Res, W012.Z);
			pal4Res = Vector3.Lerp(pal5Res, pal4Res, W012.Z);
			pal6Res = Vector3.Lerp(pal7Res, pal6Res, W012.Z);
			pal1Res = Vector3.Lerp(pal2Res, pal1Res, W012.Y);
			pal4Res = Vector3.Lerp(pal6Res, pal4Res, W012.Y);
			return Vector3.Lerp(pal4Res, pal1Res, W012.X);
		}

		/// <summary>
		/// Double version; the weights and fetch positions are still computed as float Vector3
		/// values.
		/// </summary>
		public static double SampleTriCubic(double[] points, int w, int h, int d, Vector3 coord_grid, float B = 1.0f, float C = 0.0f)
		{
			var globalOrigin = Vector3.Floor(coord_grid);
			var od = Vector3.Frac(coord_grid);
			var oneMd = new Vector3(1, 1, 1) - od;
			var oneMd2 = oneMd * oneMd;
			var od2 = od * od;
			Vector3 w0, w1, w2, w3;
			w3 = new Vector3(1, 1, 1);
			w0 = w1 = w2 = w3;
			var od1 = od + 1.0f;
			var onePod = -od + 2.0f;
			w0 = (((-B - 6 * C) * od1 * od1 * od1 + (6 * B + 30 * C) * od1 * od1 - (12 * B + 48 * C) * od1 + (8 * B + 24 * C))) / 6.00f;
			w1 = ((12 - (9.0f * B) - 6 * C) * od * od2 + (-18 + 12 * B + 6 * C) * od2 + (6 - 2 * B)) / 6;
			w2 = ((12 - 9 * B - 6 * C) * oneMd * oneMd2 + (-18 + 12 * B + 6 * C) * oneMd2 + (6 - 2 * B)) / 6;
			w3 = (((-B - 6 * C) * onePod * onePod * onePod + (6 * B + 30 * C) * onePod * onePod - (12 * B + 48 * C) * onePod + (8 * B + 24 * C))) / 6.00f;
			var W012 = w0 + w1;
			var W123 = w2 + w3;
			var g0 = (w1 / W012 - 1 + globalOrigin);
			var g1 = (w3 / W123 + 1 + globalOrigin);
			var pal1Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g0.Y, g0.Z));
			var pal0Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g0.Y, g1.Z));
			var pal2Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g1.Y, g0.Z));
			var pal3Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g0.X, g1.Y, g1.Z));
			var pal4Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g0.Y, g0.Z));
			var pal5Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g0.Y, g1.Z));
			var pal6Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g1.Y, g0.Z));
			var pal7Res = Interpolation.SampleTrilinear(points, w, h, d, new Vector3(g1.X, g1.Y, g1.Z));
			pal1Res = Lerp(pal0Res, pal1Res, W012.Z);
			pal2Res = Lerp(pal3Res, pal2Res, W012.Z);
			pal4Res = Lerp(pal5Res, pal4Res, W012.Z);
			pal6Res = Lerp(pal7Res, pal6Res, W012.Z);
			pal1Res = Lerp(pal2Res, pal1Res, W012.Y);
			pal4Res = Lerp(pal6Res, pal4Res, W012.Y);
			return Lerp(pal4Res, pal1Res, W012.X);
		}

		/// <summary>
		/// Linear blend with no clamping: amount 0 gives start, 1 gives end, and values outside [0,
		/// 1] extrapolate.
		/// </summary>
		public static double Lerp(double start, double end, double amount)
		{
			return start + (end - start) * amount;
		}
	}
}
