/*
 * Has the same shape as the 2D math settings but works over two 3D volumes, and adds a
 * texture-coordinate mode, a translation map and a parameterized filter flag. ComputeFlags derives
 * the effect technique from these fields. ApplyParams pushes the base vertex values, then renderer
 * and blending state, then both volumes with the suffixes "1" and "2", then the maps and the
 * colour transform.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class Math3DParams : Vertex3D6DParams, IMath3DParams, IVertex3D6DParams, IVertex3DParams, IVertexBaseParams, IParamApply, IDisposable, ICloneable<IMath3DParams>
	{
		// Fields
		private bool doPanorama;

		// Properties
		public IRendererParams Renderer { get; private set; }

		public IBlendingParams Blending { get; private set; }

		public ITextureParams<ITexture3D> Volume { get; private set; }

		public ITextureParams<ITexture3D> Volume2 { get; private set; }

		public ITexture2D ColorMap { get; set; }

		public Matrix ColorTransform { get; set; }

		public bool DoSum { get; set; }

		public bool DoSquare { get; set; }

		/// <summary>
		/// Stored in the doPanorama field; setting it to true adds the TextureCoord flag in
		/// ComputeFlags.
		/// </summary>
		public bool UseTextureCoords
		{
			get
			{
				return doPanorama;
			}
			set
			{
				doPanorama = value;
			}
		}

		public ITexture3D TranslationMap { get; set; }

		public EffectTechniqueMath3D? OverrideFlags { get; set; }

		public Math3DParams()
		{
			Renderer = new RendererParams();
			Blending = new BlendingParams();
			Volume = new TextureParams3();
			Volume2 = new TextureParams3();
			ColorTransform = Matrix.Identity;
		}

		/// <summary>
		/// OverrideFlags, when set, is returned unchanged. Otherwise the flags accumulate; for
		/// example, DoSquare with TranslationMap assigned yields Squared | TranslationMap.
		/// </summary>
		public EffectTechniqueMath3D ComputeFlags()
		{
			if (OverrideFlags.HasValue)
			{
				return OverrideFlags.Value;
			}
			EffectTechniqueMath3D technique = EffectTechniqueMath3D.None;
			if (DoSum)
			{
				technique |= EffectTechniqueMath3D.Sum;
			}
			if (DoSquare)
			{
				technique |= EffectTechniqueMath3D.Squared;
			}
			if (ColorMap != null)
			{
				technique |= EffectTechniqueMath3D.Colorize;
			}
			if (Volume.HasPixelPadding || Volume2.HasPixelPadding)
			{
				technique |= EffectTechniqueMath3D.PixelPadding;
			}
			if (UseTextureCoords)
			{
				technique |= EffectTechniqueMath3D.TextureCoord;
			}
			// Only Volume's magnification filter is checked here; Volume2's filter does not affect
			// the flags.
			if (Volume.MagFilter == FilteringTechnique.Parameterized)
			{
				technique |= EffectTechniqueMath3D.ParameterizedFilter;
			}
			if (TranslationMap != null)
			{
				technique |= EffectTechniqueMath3D.TranslationMap;
			}
			return technique;
		}

		/// <summary>
		/// A deep clone replaces Blending, both volumes and Renderer with their own clones, while
		/// ColorMap and TranslationMap stay shared with the original.
		/// </summary>
		public IMath3DParams Clone(bool deep)
		{
			var ent = (Math3DParams)MemberwiseClone();
			if (deep)
			{
				if (Blending != null)
				{
					ent.Blending = Blending.Clone(deep);
				}
				if (Volume != null)
				{
					ent.Volume = Volume.Clone(deep);
				}
				if (Volume2 != null)
				{
					ent.Volume2 = Volume2.Clone(deep);
				}
				if (Renderer != null)
				{
					ent.Renderer = Renderer.Clone(deep);
				}
			}
			return ent;
		}

		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			Renderer.ApplyParams(s);
			Blending.ApplyParams(s);
			Volume.ApplyParams(s, "1");
			Volume2.ApplyParams(s, "2");
			s.SetTexture("ColorMap", ColorMap);
			s.SetValue("ColorTransform", ColorTransform);
			// TranslationMap is sent here as a texture, and when it is non-null it also turns on
			// the TranslationMap flag in ComputeFlags.
			s.SetTexture("TranslationMap", TranslationMap);
		}
	}
}
