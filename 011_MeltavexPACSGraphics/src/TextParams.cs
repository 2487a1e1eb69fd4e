/*
 * Settings for drawing glyphs from a texture image in one colour, with the same drop-shadow pass
 * as the flat-colour settings. ApplyParams sends the image, its pixel size and its texture
 * transform along with the colour.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class TextParams : Vertex3DParams, ITextParams, IVertex3DParams, IVertexBaseParams, IParamApply, IDisposable, IParamApplyDropShadow, ICloneable<ITextParams>
	{
		// Properties
		public IRendererParams Renderer { get; private set; }

		public IShadowParams DropShadow { get; private set; }

		public ITexture2D Image { get; set; }

		public PixelValue Color { get; set; }

		public TextParams()
		{
			Renderer = new RendererParams();
			DropShadow = new ShadowParams();
			Color = PixelValue.White;
		}

		public ITextParams Clone(bool deep)
		{
			var ent = (TextParams)MemberwiseClone();
			if (deep)
			{
				if (DropShadow != null)
				{
					ent.DropShadow = DropShadow.Clone(deep);
				}
				if (Renderer != null)
				{
					ent.Renderer = Renderer.Clone(deep);
				}
			}
			return ent;
		}

		/// <summary>
		/// The constructor does not set Image, but this method dereferences it, so Image must be
		/// assigned before this call.
		/// </summary>
		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			Renderer.ApplyParams(s);
			s.SetBlending(BlendingTechnique.Add, 0.0f);
			s.SetTexture("Image", Image);
			// ImageSize comes from the image's pixel region; for example, a 256x64 region gives
			// (256, 64).
			s.SetValue("ImageSize", new Vector2(Image.PixelRegion.Width, Image.PixelRegion.Height));
			s.SetValue("ForeColor", Color);
			s.SetValue("TextureTransform", Image.TextureTransform);
		}

		/// <summary>
		/// Uses the same offset scheme as the flat-colour version: ApplyParams runs first, then the
		/// shifted matrix and the shadow colour are set after it.
		/// </summary>
		public void ApplyDropShadow(IParamSetter s, Viewport viewport)
		{
			ApplyParams(s);
			s.SetValue("WorldViewProj", Renderer.WorldTransform * Renderer.ViewTransform * Renderer.ProjectionTransform * Matrix.Translation(2.0f * DropShadow.ShadowOffset.X / viewport.Width, 2.0f * DropShadow.ShadowOffset.Y / viewport.Height, 0.0f));
			s.SetValue("ForeColor", DropShadow.ShadowColor);
		}
	}
}
