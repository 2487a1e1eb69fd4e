/*
 * Defines six endoscopic direction values and five field-of-view measurement choices, with no
 * behavior of their own.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public enum EndoscopicDirection
	{
		Forward,
		Backward,
		Left,
		Right,
		Up,
		Down
	}

	public enum FieldOfViewMethod
	{
		Width,
		Height,
		Diagonal,
		MinOfWidthHeight,
		MaxOfWidthHeight
	}
}
