namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// How a thick line is closed at its ends and joined at its middle points.
	/// </summary>
	public enum ThickLineCaps
	{
		None,
		Polygon,
		Point
	}
}
