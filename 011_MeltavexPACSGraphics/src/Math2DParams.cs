/*
 * Gathers the settings for a two-image math pass: renderer and blending state, two 2D textures, an
 * optional colour map and a colour transform. A caller reads ComputeFlags to pick the effect
 * technique and calls ApplyParams to push the values. Both read the same fields, so set those
 * fields before calling either one.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class Math2DParams : Vertex3D6DParams, IMath2DParams, IVertex3D6DParams, IVertex3DParams, IVertexBaseParams, IParamApply, IDisposable, ICloneable<IMath2DParams>
	{
		// Properties
		public IRendererParams Renderer { get; private set; }

		public IBlendingParams Blending { get; private set; }

		public ITextureParams<ITexture2D> Image { get; private set; }

		public ITextureParams<ITexture2D> Image2 { get; private set; }

		public ITexture2D ColorMap { get; set; }

		public Matrix ColorTransform { get; set; }

		public bool DoSum { get; set; }

		public bool DoSquare { get; set; }

		public Math2DParams()
		{
			Renderer = new RendererParams();
			Blending = new BlendingParams();
			Image = new TextureParams2();
			Image2 = new TextureParams2();
			ColorTransform = Matrix.Identity;
		}

		/// <summary>
		/// A shallow clone shares Blending, Image, Image2 and Renderer with this object. With deep
		/// set, the copy gets its own clone of each of them, while ColorMap still refers to the
		/// same texture.
		/// </summary>
		public IMath2DParams Clone(bool deep)
		{
			var ent = (Math2DParams)MemberwiseClone();
			if (deep)
			{
				if (Blending != null)
				{
					ent.Blending = Blending.Clone(deep);
				}
				if (Image != null)
				{
					ent.Image = Image.Clone(deep);
				}
				if (Image2 != null)
				{
					ent.Image2 = Image2.Clone(deep);
				}
				if (Renderer != null)
				{
					ent.Renderer = Renderer.Clone(deep);
				}
			}
			return ent;
		}

		public EffectTechniqueMath2D? OverrideFlags { get; set; }

		/// <summary>
		/// When OverrideFlags is set it replaces the whole result. Otherwise each condition ORs in
		/// one flag; for example, DoSum with a ColorMap yields Sum | Colorize.
		/// </summary>
		public EffectTechniqueMath2D ComputeFlags()
		{
			if (OverrideFlags.HasValue)
			{
				return OverrideFlags.Value;
			}
			EffectTechniqueMath2D ent = EffectTechniqueMath2D.None;
			
			if (DoSum)
			{
				ent |= EffectTechniqueMath2D.Sum;
			}
			if (DoSquare)
			{
				ent |= EffectTechniqueMath2D.Squared;
			}
			if (ColorMap != null)
			{
				ent |= EffectTechniqueMath2D.Colorize;
			}
			if (Image.HasPixelPadding || Image2.HasPixelPadding)
			{
				ent |= EffectTechniqueMath2D.PixelPadding;
			}
			return ent;
		}

		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			Renderer.ApplyParams(s);
			Blending.ApplyParams(s);
			// The suffixes "1" and "2" keep the two images' parameters apart in the setter.
			Image.ApplyParams(s, "1");
			Image2.ApplyParams(s, "2");
			s.SetTexture("ColorMap", ColorMap);
			s.SetValue("ColorTransform", ColorTransform);
		}
	}
}
