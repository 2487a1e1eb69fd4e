using System;

namespace Meltavex.PACS.Graphics

{
	/// <summary>
	/// Flags: for example Color | Fast gives 3.
	/// </summary>
	[Flags]
	public enum DrawOptions
	{
		None = 0,
		Color = 1,
		Fast = 2,
		Fusion = 4,
		Debugging = 8
	}

	/// <summary>
	/// Defines the types of drawings that can be performed
	/// </summary>
	[Flags]
	public enum DrawType
	{
		None = 0,
		Image = 1,
		Annotation = 2,
		Tool = 4,
		Demographic = 8,
		Debugging = 16,
		GroupAll = Image | Annotation | Tool | Demographic | Debugging
	}

	/// <summary>
	/// Defines the type of view such as Ortho, Panoramic, or 3D rendering
	/// </summary>
	[Flags]
	public enum FixedView
	{
		/// <summary>
		/// Reset lies outside every group except GroupAll, so a mask test against a group never
		/// matches it by mistake.
		/// </summary>
		Reset = 0x4000,					// force reset to default view
		/// <summary>
		/// None is 0x1 and not 0, so a mask test against None also matches any value that has bit 0
		/// set.
		/// </summary>
		None = 0x1,						// not an actual allocated bit

		// Base View Types
		Axial = 0x2,                    // Orthogonal MPR
		Coronal = 0x4,                  // Orthogonal MPR
		Sagittal = 0x8,                 // Orthogonal MPR
		Oblique = 0x10,                 // Oblique MPR
		CurvedMPR = 0x20,               // For Panorama view
		CrossCurve = 0x40,              // For Endoscopic Cross Curve View
		ThreeD = 0x80,                  // Perspective view
		Endoscopic = 0x100,             // Endoscopic view
		Orientation_3D = 0x200,
		CurvedMPR_3D = 0x400,
		TwoD = 0x800,                   // Any 8 bit image
		Panorama = 0x1000,              // Orthographic view
		ThreeDMIP = 0x2000,             // Perspective view

		// Groups of View Types
		GroupThreeD = ThreeD | ThreeDMIP,

		GroupMprOrtho = Axial | Coronal | Sagittal,
		GroupMprAny = GroupMprOrtho | Oblique | TwoD,
		GroupPlanerSlab = GroupMprAny | CrossCurve,

		GroupVolume = GroupThreeD | Endoscopic | Panorama,
		GroupNonPlaner = CurvedMPR | Panorama,
		GroupPerspective = Endoscopic | Panorama,
		GroupEuclidean = GroupMprAny | CrossCurve | GroupThreeD,

		GroupSlowDraw = GroupVolume,
		GroupVessel = GroupNonPlaner | CrossCurve | Endoscopic,
		/// <summary>
		/// 0xFFFF also covers Reset (0x4000) and bits that no view uses.
		/// </summary>
		GroupAll = 0xFFFF
	}

	[Flags]
	public enum MovingOperation
	{
		/// <summary>
		/// Each operation is its own bit so a drag can combine several. Adding a new one needs the
		/// next free power of two.
		/// </summary>
		None = 0,	// not an actual operation

		// base window class operations
		Window = 0x1,
		Level = 0x2,
		Zoom = 0x4,

		// Base mouse class operations
		Pitch = 0x8,
		Yaw = 0x10,
		Roll = 0x20,
		Horizontal = 0x40,
		Vertical = 0x80,
		InOut = 0x100,
		Thickness = 0x200,
		/// <summary>
		/// Blend0 and Blend1 take values from 0 to 1.
		/// </summary>
		Blend0 = 0x400,             // Fusion 0 .. 1
		Blend1 = 0x800,             // Fusion 0 .. 1
		Time = 0x1000,
		WindowLevel = 0x2000,
		LightLatitude = 0x4000,
		LightLongitude = 0x8000,
		CutAngle = 0x10000,         // Perspective curve (range should be 0 .. 90)
		FieldOfView = 0x20000,
	};
}
