/*
 * Bundles lighting settings: direction mode, technique, light and half vectors, texel offset, and
 * scalar ambient, diffuse, specular, shininess and cutoff terms.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface ILightingParams : IParamApply, ICloneable<ILightingParams> {
		LightingDir LightingDirection { get; set; }
		LightingTechnique LightingTechnique { get; set; }
		Vector3 TexelOffset { get; set; }
		Vector3 LightDir { get; set; }
		Vector3 HalfDir { get; set; }
		float Ambient { get; set; }
		float Diffuse { get; set; }
		float Shininess { get; set; }
		float Specular { get; set; }
		float Cutoff { get; set; }
	}
}
