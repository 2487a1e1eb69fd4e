/*
 * Declares a mouse drag direction enum and a drag start/end enum.
 */
namespace Meltavex.PACS.Graphics
{
	public enum MouseDirection { None, Horizontal, Vertical };
}

namespace Meltavex.PACS.Graphics.Drawing
{
	public enum DragOp { None, Start, End };
}
