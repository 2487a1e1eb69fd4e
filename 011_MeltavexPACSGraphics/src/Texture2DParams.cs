/*
 * Settings for drawing a single 2D texture with optional colour mapping. ComputeFlags picks the
 * effect technique from the colour map, the texture-coordinate mode, the padding and the
 * magnification filter. ApplyParams pushes the vertex, renderer, blending, texture and colour-map
 * values.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class Texture2DParams : Vertex3D6DParams, ITexture2DParams, IVertex3D6DParams, IVertex3DParams, IVertexBaseParams, IParamApply, IDisposable, ICloneable<ITexture2DParams>
	{
		// Fields
		private bool useTextureCoords;

		// Properties
		public IRendererParams Renderer { get; private set; }

		public IBlendingParams Blending { get; private set; }

		public ITextureParams<ITexture2D> Image { get; private set; }

		public ITexture2D ColorMap { get; set; }

		public bool UseTextureCoords
		{
			get
			{
				return useTextureCoords;
			}
			set
			{
				useTextureCoords = value;
			}
		}

		public Texture2DParams()
		{
			Blending = new BlendingParams();
			Image = new TextureParams2();
			Renderer = new RendererParams();
		}

		/// <summary>
		/// A deep clone gives the copy its own Blending, Image and Renderer, while ColorMap stays
		/// shared with the original.
		/// </summary>
		public ITexture2DParams Clone(bool deep)
		{
			var ent = (Texture2DParams)MemberwiseClone();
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
				if (Renderer != null)
				{
					ent.Renderer = Renderer.Clone(deep);
				}
			}
			return ent;
		}

		public EffectTechnique2D? OverrideFlags { get; set; }

		/// <summary>
		/// When OverrideFlags is set it replaces the whole computed result, and none of the checks
		/// below run.
		/// </summary>
		public EffectTechnique2D ComputeFlags()
		{
			if (OverrideFlags.HasValue)
			{
				return OverrideFlags.Value;
			}
			EffectTechnique2D technique = EffectTechnique2D.None;
			if (ColorMap != null)
			{
				technique |= EffectTechnique2D.Colorize;
			}
			if (UseTextureCoords)
			{
				technique |= EffectTechnique2D.TextureCoord;
			}
			if (Image.HasPixelPadding)
			{
				technique |= EffectTechnique2D.PixelPadding;
			}
			// At most one filter flag is added, for Bell, BSpline, Parameterized or Tent; any
			// other MagFilter value adds none. For example, Tent filtering with a ColorMap yields
			// Colorize | TentFilter.
			switch (Image.MagFilter)
			{
				case FilteringTechnique.Bell:
					technique |= EffectTechnique2D.BellFilter;
					break;
				case FilteringTechnique.BSpline:
					technique |= EffectTechnique2D.BSplineFilter;
					break;
				case FilteringTechnique.Parameterized:
					technique |= EffectTechnique2D.ParameterizedFilter;
					break;
				case FilteringTechnique.Tent:
					technique |= EffectTechnique2D.TentFilter;
					break;
			}
			return technique;
		}

		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			Renderer.ApplyParams(s);
			Blending.ApplyParams(s);
			// The suffix "1" is used even though there is only one texture, the same name the math
			// settings give their first image.
			Image.ApplyParams(s, "1");
			s.SetTexture("ColorMap", ColorMap);
		}
	}
}
