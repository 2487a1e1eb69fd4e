/*
 * Declares tool mode enums for color band shapes, finder modes, internal intensity operations and
 * left-click modes; each defaults to its first member.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public enum ColorBandShape
	{
		Square,
		Trapezoid,
		Triangle
	}

	public enum FinderMode
	{
		None,
		ClickToFind,
		DrawToExtend,
		Join,
		Erase,
		Endpoints,
		Centerline
	}

	internal enum IntensityOp
	{
		None,
		Restore,
		Deselect,
		SelectRange,
		DeselectRange,
		Invert,
		Remove
	}

	public enum LeftClickMode
	{
		None,
		PointCrossLocalize,
		IntensitySelect
	}
}
