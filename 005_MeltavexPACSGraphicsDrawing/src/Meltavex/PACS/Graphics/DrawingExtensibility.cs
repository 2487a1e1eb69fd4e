using System;

namespace Meltavex.PACS.Graphics
{
	public enum ProjectionType
	{
		/// <summary>
		/// Plain sequential values starting at 0. These are not flags.
		/// </summary>
		Orthographic = 0,	// Traditional Medical
		Perspective,		// Traditional Graphics
		Panorama,			// Panorama
		CurvedMPR,			// Curved planar reformat
	}
}

namespace Meltavex.PACS.Graphics.Drawing
{
	public enum QuickCameraOp
	{
		FlipVertical,		// Front/back
		FlipHorizontal,		// Left/right
		RotCW,				// Rotate clockwise
		RotCCW				// Rotate counterclockwise
	}

	/// <summary>
	/// Bit 1 (value 1) is never used. All is 62, which is 2+4+8+16+32, so a new feature must also
	/// be added to All.
	/// </summary>
	[Flags]
	public enum LicensedFeature
	{
		None = 0,
		MPR = 2,
		ThreeD = 4,
		Fusion = 8,
		Vessels = 16,
		Endoscopic = 32,
		All = 62,
		MouseToolsClickAndDrag = 64,
		MouseToolsWindowLevel = 128
	}

	public enum SampleAlgorithm
	{
		Nearest,
		Trilinear,
		Tricubic
	}
}

namespace Meltavex.PACS.Graphics
{
	public enum DrawStage
	{
		Stage0_None = 0,
		Stage1_PreImage = 1,
		/// <summary>
		/// Values are powers of two even though the enum is not marked Flags, so stages can still
		/// be combined as masks.
		/// </summary>
		Stage2_Image = 2,		// CAMERA draws child models at this stage
		Stage3_PostImage = 4,
		stage4_Top = 8
	}
}
