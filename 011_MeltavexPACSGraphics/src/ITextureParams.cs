namespace Meltavex.PACS.Graphics {
	public interface ITextureParams<T> : IParamApplyWithSuffix, ICloneable<ITextureParams<T>> where T : ITexture {
		T Texture { get; set; }

		float Intercept { get; set; }

		float Slope { get; set; }

		FilteringTechnique MagFilter { get; set; }

		bool HasPixelPadding { get; set; }
	}
}
