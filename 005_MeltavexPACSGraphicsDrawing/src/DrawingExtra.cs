using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Associates object with a color channel
	/// </summary>
	[Flags]
	public enum Channel
	{
		None = 0,
		Blue = 1,
		Green = 2,
		Red = 4,
		Alpha = 8
	};


	/// <summary>
	/// Specifies development stage for visual display to developers
	/// </summary>
	public enum CodeQuality
	{
		Disabled,
		Debug,
		QA,
		Alpha,
		Beta,
		Release
	}

	/// <summary>
	/// Determines whether an item is visible and if it has a checkmark
	/// </summary>
	[FlagsAttribute]
	public enum CommandAppearance
	{
		None = 0,
		Hidden = 1,
		Checked = 2,
		Disabled = 4,
	}

	/// <summary>
	/// Determines whether an annotation reacts to mouse click, motion drag
	/// or shape resize
	/// </summary>
	[Flags]
	public enum AnnotationMouseMode
	{
		None = 0,
		ClickCreate = 0x1,
		DragCreate = 0x2,
		DragEdit = 0x4,
	}
}
