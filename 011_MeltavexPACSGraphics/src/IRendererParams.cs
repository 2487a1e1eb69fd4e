namespace Meltavex.PACS.Graphics {
	public interface IRendererParams : IParamApply, ICloneable<IRendererParams> {
		bool Culling { get; set; }

		Matrix WorldTransform { get; set; }

		Matrix ViewTransform { get; set; }

		Matrix ProjectionTransform { get; set; }
	}
}
