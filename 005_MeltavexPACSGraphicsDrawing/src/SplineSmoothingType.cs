using System;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// How SplineCatmullRom.SetControlPointsWithApproximation picks control points from a drawn
	/// path; the flags combine.
	/// </summary>
	[Flags]
	public enum SplineSmoothingType
	{
		CatmullRom = 0x1,
		CurvatureSinc = 0x2,
		Distance = 0x4
	}
}
