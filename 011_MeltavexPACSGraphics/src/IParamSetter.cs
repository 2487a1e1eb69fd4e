/*
 * Receives shader parameters by name: textures, matrices, vectors, colors, floats and booleans. It
 * also takes pipeline state: blending, per-sampler filtering, clip planes, culling, wireframe,
 * multisampling, z-buffer, and the world, view and projection matrices. Objects implementing
 * IParamApply write into it.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface IParamSetter {
		void SetTexture(string name, ITexture2D texture);

		void SetTexture(string name, ITexture3D texture);

		void SetValue(string name, Matrix value);

		void SetValue(string name, Vector2 value);

		void SetValue(string name, Vector3 value);

		void SetValue(string name, Vector4 value);

		void SetValue(string name, PixelValue value);

		void SetValue(string name, float value);

		void SetValue(string name, bool value);

		void SetBlending(BlendingTechnique technique, float factor);

		/// <summary>
		/// Takes a single FilteringTechnique; those values are ordinals, not combinable flags.
		/// </summary>
		void SetFiltering(string name, FilteringTechnique technique);

		void SetClipping(IEnumerable<Plane> planes);

		void SetCulling(bool enable);

		void SetWireframe(bool enable);

		void SetMultiSampling(bool enable);

		void SetZbuffer(bool enable);

		void SetWorld(Matrix world);

		void SetView(Matrix view);

		void SetProjection(Matrix projection);
	}
}
