using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// A place on a spline: the segment (between control points Segment and Segment + 1) and the
	/// parameter T in [0, 1] along that segment. Saved with sessions, so both are settable.
	/// </summary>
	[Serializable]
	public struct SplineLocation
	{
		public SplineLocation(int segment, float t)
			: this()
		{
			Segment = segment;
			T = t;
		}

		public int Segment { get; set; }

		public float T { get; set; }
	}
}
