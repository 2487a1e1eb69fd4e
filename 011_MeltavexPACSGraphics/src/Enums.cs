/*
 * Defines the highlight palette, the bit flags that name shader technique features, and one flag
 * enum per effect family. Each family enum copies its members' values from EffectFlag, so a family
 * mask keeps the same bit meanings when cast to int. FilteringTechnique is a plain ordinal choice
 * rather than a mask. EffectTechnique3D adds two group masks that test a whole set of features at
 * once.
 */
using System;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Highlight colors.
	/// </summary>
	public enum HighlightColor {
		Clip = 0,
		Red = 1,
		Green = 2,
		Blue = 3,
		Cyan = 4,
		Yellow = 5,
		Magenta = 6,
		White = 7,
	}

	/// <summary>
	/// Effect techniques
	/// </summary>
	public enum EffectFlag : int {
		/// <summary>
		/// Every member except None is a distinct power of two, so masks combine with | and are
		/// tested with &amp;; the family enums below reuse these bits by casting.
		/// </summary>
		None = 0,
		TextureCoord = 1,
		PanoramaView = 2,
		SphericalCoord = 4,
		Colorize = 8,
		TranslationMap = 16,
		BSplineFilter = 64,
		BellFilter = 128,
		TentFilter = 256,
		ParameterizedFilter = 512,
		ARGBDecode = 1024,
		ClippingPlanes = 2048,
		IntensitySelection = 4096,
		ClipTextureEdge = 8192,
		ClippingTexture = 16384,
		HighlightTexture = 32768,
		PixelPadding = 65536,
		Sample3Lighting = 131072,
		Sample6Lighting = 262144,
		Sample24Lighting = 524288,
		CameraLighting = 1048576,
		/// <summary>
		/// Sum and Squared continue the doubling after CameraLighting: 1048576 * 2 = 2097152 and
		/// 1048576 * 4 = 4194304.
		/// </summary>
		Sum = 1048576 * 2,
		Squared = 1048576 * 4,
	}

	/// <summary>
	/// Only None exists here, as in EffectTechniqueText, so these masks carry no feature bits.
	/// </summary>
	[Flags]
	public enum EffectTechniqueNone {
		None = 0
	}

	[Flags]
	public enum EffectTechniqueText {
		None = 0
	}

	[Flags]
	public enum EffectTechniqueMath2D {
		None = 0,
		Sum = (int)EffectFlag.Sum,
		Squared = (int)EffectFlag.Squared,
		Colorize = (int)EffectFlag.Colorize,
		PixelPadding = (int)EffectFlag.PixelPadding,
	}

	/// <summary>
	/// Holds the Math2D bits plus TextureCoord, ParameterizedFilter and TranslationMap; the shared
	/// members have equal values, so a Math2D mask casts to Math3D unchanged.
	/// </summary>
	[Flags]
	public enum EffectTechniqueMath3D {
		None = 0,
		Sum = (int)EffectFlag.Sum,
		Squared = (int)EffectFlag.Squared,
		Colorize = (int)EffectFlag.Colorize,
		PixelPadding = (int)EffectFlag.PixelPadding,
		TextureCoord = (int)EffectFlag.TextureCoord,
		ParameterizedFilter = (int)EffectFlag.ParameterizedFilter,
		TranslationMap = (int)EffectFlag.TranslationMap,
	}

	[Flags]
	public enum EffectTechnique2D {
		None = 0,
		Colorize = (int)EffectFlag.Colorize,
		TextureCoord = (int)EffectFlag.TextureCoord,
		PixelPadding = (int)EffectFlag.PixelPadding,
		BSplineFilter = (int)EffectFlag.BSplineFilter,
		BellFilter = (int)EffectFlag.BellFilter,
		TentFilter = (int)EffectFlag.TentFilter,
		ParameterizedFilter = (int)EffectFlag.ParameterizedFilter,
	}

	/// <summary>
	/// Not a flag enum: the values 0 to 5 are sequential, so exactly one is chosen; ORing Bell = 3
	/// with Tent = 4 gives 7, which is no member.
	/// </summary>
	public enum FilteringTechnique {
		Nearest = 0,
		Linear = 1,
		BSpline = 2,
		Bell = 3,
		Tent = 4,
		Parameterized = 5,
	}

	[Flags]
	public enum EffectTechnique3D {
		None = 0,
		Colorize = (int)EffectFlag.Colorize,
		IntensitySelection = (int)EffectFlag.IntensitySelection,
		Sample3Lighting = (int)EffectFlag.Sample3Lighting,
		Sample6Lighting = (int)EffectFlag.Sample6Lighting,
		Sample24Lighting = (int)EffectFlag.Sample24Lighting,
		TextureCoord = (int)EffectFlag.TextureCoord,
		ClippingPlanes = (int)EffectFlag.ClippingPlanes,
		TranslationMap = (int)EffectFlag.TranslationMap,
		ClipTextureEdge = (int)EffectFlag.ClipTextureEdge,
		ClippingTexture = (int)EffectFlag.ClippingTexture,
		HighlightTexture = (int)EffectFlag.HighlightTexture,
		ARGBDecode = (int)EffectFlag.ARGBDecode,
		CameraLighting = (int)EffectFlag.CameraLighting,

		/// <summary>
		/// Blend takes the bit EffectFlag leaves free (32); no technique sets it, so it only
		/// widens a mask it is ORed into.
		/// </summary>
		Blend = 32,

		PanoramaView = (int)EffectFlag.PanoramaView,
		SphericalCoord = (int)EffectFlag.SphericalCoord,
		BSplineFilter = (int)EffectFlag.BSplineFilter,
		BellFilter = (int)EffectFlag.BellFilter,
		TentFilter = (int)EffectFlag.TentFilter,
		ParameterizedFilter = (int)EffectFlag.ParameterizedFilter,
		PixelPadding = (int)EffectFlag.PixelPadding,

		/// <summary>
		/// Equals 64 | 128 | 256 | 512 = 960; a nonzero t &amp; GroupAdvancedFilter means at least
		/// one advanced filter bit is set.
		/// </summary>
		GroupAdvancedFilter =
			BSplineFilter | BellFilter | TentFilter | ParameterizedFilter,

		/// <summary>
		/// Equals 131072 | 262144 | 524288 | 1048576 = 1966080.
		/// </summary>
		GroupLighting = Sample3Lighting | Sample6Lighting | Sample24Lighting | CameraLighting,
	}
}
