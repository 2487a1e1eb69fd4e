/*
 * Holds lighting settings and pushes the scalar and vector ones to an IParamSetter under fixed
 * names. The constructor starts with full ambient light, no diffuse, specular or shininess, and
 * both the light and half vectors along Z.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class LightingParams : ILightingParams, IParamApply, ICloneable<ILightingParams>
	{
		public Vector3 TexelOffset { get; set; }

		public Vector3 LightDir { get; set; }

		public Vector3 HalfDir { get; set; }

		public float Ambient { get; set; }

		public float Diffuse { get; set; }

		public float Shininess { get; set; }

		public float Specular { get; set; }

		public float Cutoff { get; set; }

		public LightingDir LightingDirection { get; set; }

		public LightingTechnique LightingTechnique { get; set; }

		#region Constructors
		public LightingParams()
		{
			TexelOffset = Vector3.AllOne;
			LightDir = Vector3.UnitZ;
			HalfDir = Vector3.UnitZ;
			LightingDirection = LightingDir.Parallel;
			LightingTechnique = LightingTechnique.Sample3;
			Ambient = 1.0f;
			Diffuse = 0.0f;
			Specular = 0.0f;
			Shininess = 0.0f;
			Cutoff = 0.0f;
		}
		#endregion

		#region ICloneable<ILightingParams> Members
		/// <summary>
		/// The deep flag is not consulted; the result is a MemberwiseClone of this object.
		/// </summary>
		public ILightingParams Clone(bool deep)
		{
			return (ILightingParams)MemberwiseClone();
		}
		#endregion

		#region IParamApply Members
		/// <summary>
		/// Sends eight values by name; LightingDirection and LightingTechnique are not passed to
		/// the setter here.
		/// </summary>
		public void ApplyParams(IParamSetter s)
		{
			s.SetValue("Ambient", Ambient);
			s.SetValue("Cutoff", Cutoff);
			s.SetValue("Diffuse", Diffuse);
			s.SetValue("Shininess", Shininess);
			s.SetValue("Specular", Specular);
			s.SetValue("TexelOffset", TexelOffset);
			s.SetValue("HalfDir", HalfDir);
			s.SetValue("LightDir", LightDir);
		}
		#endregion
	}
}
