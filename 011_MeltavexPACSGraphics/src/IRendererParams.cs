/*
 * Declares the render state shared by the parameter sets: culling, wireframe, multisampling and
 * depth-buffer switches, plus world, view and projection matrices.
 */
namespace Meltavex.PACS.Graphics {
	public interface IRendererParams : IParamApply, ICloneable<IRendererParams> {
		bool Culling { get; set; }

		bool Wireframe { get; set; }

		bool MultiSampling { get; set; }

		bool ZBuffer { get; set; }

		Matrix WorldTransform { get; set; }

		Matrix ViewTransform { get; set; }

		Matrix ProjectionTransform { get; set; }
	}
}
