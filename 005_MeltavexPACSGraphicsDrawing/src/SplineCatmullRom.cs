using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// A uniform Catmull-Rom spline through Vector2 or Vector3 control points. Segment i runs from
	/// its C2 to its C3, with C1 and C4 giving the tangents. An open spline uses the first and last
	/// control points only as tangents, unless the end points are added (then they are doubled and
	/// the curve reaches them); a closed spline wraps around. Places on it are SplineLocations, and
	/// lengths are measured along the curve.
	/// </summary>
	public class SplineCatmullRom<T> where T : struct
	{
		// Samples per segment for measuring length.
		private const int LengthSamples = 32;

		private static readonly Func<T, T, T> Add;
		private static readonly Func<T, float, T> Scale;
		private static readonly Func<T, float> Length;

		private List<T> _controlPoints = new List<T>();
		private bool _closed;
		private bool _addEndPoints;
		private float[] _segmentLengths;

		static SplineCatmullRom()
		{
			if (typeof(T) == typeof(Vector2))
			{
				Add = (a, b) => (T)(object)((Vector2)(object)a + (Vector2)(object)b);
				Scale = (a, s) => (T)(object)((Vector2)(object)a * s);
				Length = a => ((Vector2)(object)a).Length;
			}
			else if (typeof(T) == typeof(Vector3))
			{
				Add = (a, b) => (T)(object)((Vector3)(object)a + (Vector3)(object)b);
				Scale = (a, s) => (T)(object)((Vector3)(object)a * s);
				Length = a => ((Vector3)(object)a).Length;
			}
			else
			{
				throw new NotSupportedException("SplineCatmullRom takes Vector2 or Vector3 points, not " + typeof(T).Name);
			}
		}

		/// <summary>
		/// One segment: the curve from C2 (t = 0) to C3 (t = 1).
		/// </summary>
		public class Segment
		{
			public T C1, C2, C3, C4;

			public T GetPoint(float t)
			{
				float t2 = t * t, t3 = t2 * t;
				// 0.5 * (2 C2 + (-C1 + C3) t + (2 C1 - 5 C2 + 4 C3 - C4) t^2 + (-C1 + 3 C2 - 3 C3 + C4) t^3)
				return Sum(C1, (-t + 2f * t2 - t3) * 0.5f, C2, (2f - 5f * t2 + 3f * t3) * 0.5f,
				           C3, (t + 4f * t2 - 3f * t3) * 0.5f, C4, (-t2 + t3) * 0.5f);
			}

			public T GetTangent(float t)
			{
				float t2 = t * t;
				return Sum(C1, (-1f + 4f * t - 3f * t2) * 0.5f, C2, (-10f * t + 9f * t2) * 0.5f,
				           C3, (1f + 8f * t - 9f * t2) * 0.5f, C4, (-2f * t + 3f * t2) * 0.5f);
			}

			private static T Sum(T a, float wa, T b, float wb, T c, float wc, T d, float wd)
			{
				return Add(Add(Scale(a, wa), Scale(b, wb)), Add(Scale(c, wc), Scale(d, wd)));
			}
		}

		public bool Closed
		{
			get { return _closed; }
			set
			{
				_closed = value;
				_segmentLengths = null;
			}
		}

		/// <summary>
		/// Callers may edit the list in place; ComputeSplineLengths must follow such an edit.
		/// </summary>
		public List<T> ControlPoints
		{
			get { return _controlPoints; }
		}

		public int SegmentCount
		{
			get
			{
				int n = _controlPoints.Count;
				if (_closed)
					return n >= 3 ? n : 0;
				return Math.Max(0, _addEndPoints ? n - 1 : n - 3);
			}
		}

		public bool Valid
		{
			get { return SegmentCount > 0; }
		}

		public float TotalLength
		{
			get { return SegmentLengths.Sum(); }
		}

		public void SetControlPoints(IEnumerable<T> points, bool addEndPoints = false)
		{
			_controlPoints = new List<T>(points);
			_addEndPoints = addEndPoints;
			ComputeSplineLengths();
		}

		/// <summary>
		/// Control points picked from a drawn path, ending on its first and last points. With
		/// Distance (or CatmullRom) a point is kept once it lies granularity or more from the last
		/// kept one; with CurvatureSinc a point is also kept where the path turns, the sine of the
		/// turn from the last kept direction exceeding the threshold.
		/// </summary>
		public void SetControlPointsWithApproximation(IList<T> points, float granularity, SplineSmoothingType type, float threshold)
		{
			var kept = new List<T>();
			if (points.Count > 0)
				kept.Add(points[0]);
			T? direction = null;
			for (int i = 1; i < points.Count - 1; i++)
			{
				T step = Add(points[i], Scale(kept[kept.Count - 1], -1f));
				float stepLength = Length(step);
				bool keep = (type & (SplineSmoothingType.Distance | SplineSmoothingType.CatmullRom)) != 0 && stepLength >= granularity;
				if (!keep && (type & SplineSmoothingType.CurvatureSinc) != 0 && direction.HasValue && stepLength > 0f)
				{
					float a = Length(direction.Value), c = Length(Add(step, Scale(direction.Value, -1f)));
					float cos = (a * a + stepLength * stepLength - c * c) / (2f * a * stepLength);
					keep = Math.Sqrt(Math.Max(0f, 1f - cos * cos)) > threshold || cos < 0f;
				}
				if (keep)
				{
					direction = step;
					kept.Add(points[i]);
				}
			}
			if (points.Count > 1)
				kept.Add(points[points.Count - 1]);
			SetControlPoints(kept, true);
		}

		public void AddControlPoint(int index, T point)
		{
			_controlPoints.Insert(index, point);
			ComputeSplineLengths();
		}

		public void ComputeSplineLengths()
		{
			var lengths = new float[SegmentCount];
			for (int i = 0; i < lengths.Length; i++)
				lengths[i] = MeasureSegment(GetSegment(i), 1f);
			_segmentLengths = lengths;
		}

		public Segment GetSegment(int index)
		{
			int n = _controlPoints.Count;
			Func<int, T> at;
			if (_closed)
				at = k => _controlPoints[((index + k - 1) % n + n) % n];
			else if (_addEndPoints)
				at = k => _controlPoints[Math.Max(0, Math.Min(n - 1, index + k - 1))];
			else
				at = k => _controlPoints[index + k];
			return new Segment { C1 = at(0), C2 = at(1), C3 = at(2), C4 = at(3) };
		}

		public float GetSegmentLength(int index)
		{
			return SegmentLengths[index];
		}

		public T GetPosition(SplineLocation location)
		{
			return GetSegment(location.Segment).GetPoint(location.T);
		}

		public T GetTangent(SplineLocation location)
		{
			T tangent = GetSegment(location.Segment).GetTangent(location.T);
			float length = Length(tangent);
			return length > 0f ? Scale(tangent, 1f / length) : tangent;
		}

		/// <summary>
		/// Distance along the curve from its start to the location.
		/// </summary>
		public float GetLengthAtLocation(SplineLocation location)
		{
			float[] lengths = SegmentLengths;
			float length = 0f;
			for (int i = 0; i < location.Segment && i < lengths.Length; i++)
				length += lengths[i];
			if (location.Segment < lengths.Length)
				length += MeasureSegment(GetSegment(location.Segment), location.T);
			return length;
		}

		/// <summary>
		/// The location the given distance along the curve from a location (backwards when the
		/// distance is negative), stopping at the ends.
		/// </summary>
		public SplineLocation MoveAlong(SplineLocation location, float distance)
		{
			float[] lengths = SegmentLengths;
			if (lengths.Length == 0)
				return location;
			float target = Math.Max(0f, Math.Min(TotalLength, GetLengthAtLocation(location) + distance));
			for (int i = 0; i < lengths.Length; i++)
			{
				if (target <= lengths[i] || i == lengths.Length - 1)
					return new SplineLocation(i, FindT(GetSegment(i), Math.Min(target, lengths[i])));
				target -= lengths[i];
			}
			return location;
		}

		private float[] SegmentLengths
		{
			get
			{
				if (_segmentLengths == null || _segmentLengths.Length != SegmentCount)
					ComputeSplineLengths();
				return _segmentLengths;
			}
		}

		// Length of the segment from t = 0 to t = end, summed over chords.
		private static float MeasureSegment(Segment segment, float end)
		{
			float length = 0f;
			T previous = segment.C2;
			int steps = Math.Max(1, (int)Math.Ceiling(LengthSamples * end));
			for (int k = 1; k <= steps; k++)
			{
				T point = segment.GetPoint(end * k / steps);
				length += Length(Add(point, Scale(previous, -1f)));
				previous = point;
			}
			return length;
		}

		// The t at which the segment has the given length, interpolated between chord samples.
		private static float FindT(Segment segment, float length)
		{
			float walked = 0f;
			T previous = segment.C2;
			for (int k = 1; k <= LengthSamples; k++)
			{
				T point = segment.GetPoint((float)k / LengthSamples);
				float chord = Length(Add(point, Scale(previous, -1f)));
				if (walked + chord >= length)
					return (k - 1 + (chord > 0f ? (length - walked) / chord : 0f)) / LengthSamples;
				walked += chord;
				previous = point;
			}
			return 1f;
		}
	}
}
