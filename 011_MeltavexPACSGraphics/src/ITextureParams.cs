/*
 * Declares per-texture settings for a texture of type T: intercept and slope, a texture transform,
 * a magnification filter with its B and C parameters, and pixel padding with its min and max.
 */
namespace Meltavex.PACS.Graphics {
	public interface ITextureParams<T> : IParamApplyWithSuffix, ICloneable<ITextureParams<T>> where T : ITexture {
		T Texture { get; set; }

		float Intercept { get; set; }

		float Slope { get; set; }

		Matrix TextureTransform { get; set; }

		float ParameterizedFilter_B { get; set; }

		float ParameterizedFilter_C { get; set; }

		FilteringTechnique MagFilter { get; set; }

		bool HasPixelPadding { get; set; }

		float PixelPaddingMin { get; set; }

		float PixelPaddingMax { get; set; }
	}
}
