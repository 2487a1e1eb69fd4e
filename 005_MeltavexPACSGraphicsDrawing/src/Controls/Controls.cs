/*
 * Declares four enums for dialog placement, plot symbols, alignment modes and layout grids;
 * LayoutType starts at zero, so each member's value equals its position.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public enum DialogPositioning
	{
		None,
		Mouse,
		DockControl,
		CenterControl
	}

	public enum Symbols
	{
		Square,
		Circle,
		TriangleUp,
		TriangleDown,
		Random
	}

	public enum AlignmentMode
	{
		None,
		Translate,
		Rotate,
		Scale
	}

	/// <summary>
	/// Vista drive layouts
	/// </summary>
	public enum LayoutType
	{
		Layout2_2 = 0,	//2x2	
		Layout3_1,	//3x1
		Layout3_3,	//3x3
		Layout3over1//3/1
	}
}
